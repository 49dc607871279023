using System;

namespace Game
{
	/* Draws the current cutscene slide
	 */
	class CutsceneRenderer
	{
		public void Draw()
		{
			throw new NotImplementedException();
		}
	}
}
