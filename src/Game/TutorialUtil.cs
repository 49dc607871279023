using System;

namespace Game
{
	/* The tutorial's typewriter prompt in TutorialState
	 */
	class TutorialUtil
	{
		public static void Prompt(string text)
		{
			throw new NotImplementedException();
		}

		public static void TickPrompt(int midScreenX)
		{
			throw new NotImplementedException();
		}
	}
}
