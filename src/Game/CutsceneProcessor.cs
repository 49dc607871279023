using System;

namespace Game
{
	/* Cutscenes (mode 6): GameState.cutsceneIndex's slides, then back to the game
	 */
	class CutsceneProcessor
	{
		private readonly Input input;

		public CutsceneProcessor(Input input)
		{
			this.input = input;
		}

		public void Process()
		{
			throw new NotImplementedException();
		}
	}
}
