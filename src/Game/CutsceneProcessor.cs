namespace Game
{
	/* Cutscenes (mode 6): GameState.cutsceneIndex's slides, each for 4 s or until Space/Enter; Esc skips; then back to the game
	 */
	class CutsceneProcessor
	{
		public const int SLIDES = 3, SLIDE_FRAMES = 40;

		private readonly Input input;
		private long lastFrameUpdate;

		public CutsceneProcessor(Input input)
		{
			this.input = input;
		}

		public void Process()
		{
			long currentTime = ProgramUtil.GetMillis();
			if (currentTime >= lastFrameUpdate + 100)
			{
				GameState.cutsceneFrame++;
				lastFrameUpdate = currentTime;
			}
			if (input.escapeKey)
				GameState.cutsceneSlide = SLIDES;
			else if (input.spaceKey || input.enterKey || GameState.cutsceneFrame >= SLIDE_FRAMES)
				GameState.cutsceneSlide++;
			else
				return;
			GameState.cutsceneFrame = 0;
			if (GameState.cutsceneSlide >= SLIDES)
			{
				GameState.cutsceneSlide = 0;
				ProgramState.mode = 5;
				Sdars.Reset();
			}
		}
	}
}
