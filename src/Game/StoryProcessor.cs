using System;

namespace Game
{
	/* The story: moves GameState.storyPoint on through the stages of StoryConstant
	 */
	class StoryProcessor
	{
		public void Process()
		{
			throw new NotImplementedException();
		}
	}
}
