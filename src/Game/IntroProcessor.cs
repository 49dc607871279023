/*
 * Types out the intro: each Process call adds one character once 30 ms have passed since the last,
 * and IntroRenderer draws from the static slide and characters kept here. Space or Enter first
 * completes the slide, then moves to the next. After the last slide, or on Esc, Finish zeroes both
 * counters so a later intro starts from the top, and switches to the menu.
 */
namespace Game
{
	/* The intro (mode 3): a few text slides typed out; Space or Enter shows all of a slide, then the next; Esc skips
	 */
	class IntroProcessor
	{
		public const int SLIDES = 4;

		public static int slide;
		public static int characters;

		private readonly Input input;
		private readonly Beeper beeper;
		private long lastTypeTime;

		public IntroProcessor(Input input, Beeper beeper)
		{
			this.input = input;
			this.beeper = beeper;
		}

		public static string GetSlideText(int slide)
		{
			return ProgramState.language.GetText("intro" + slide).Replace("<br/>", "\n");
		}

		public void Process()
		{
			long now = ProgramUtil.GetMillis();
			int length = GetSlideText(slide).Length;
			if (now >= lastTypeTime + 30)
			{
				if (characters < length)
				{
					characters++;
				}
				lastTypeTime = now;
			}
			// Typing carries on while keys are locked or text is being typed; only the key
			// handling waits.
			if (ProgramState.keyLock || ProgramState.typing)
			{
				return;
			}
			if (input.escapeKey)
			{
				Finish();
			}
			else if (input.spaceKey || input.enterKey)
			{
				if (characters < length)
				{
					characters = length;
				}
				else if (slide + 1 < SLIDES)
				{
					slide++;
					characters = 0;
					beeper.BeepMessage();
				}
				else
				{
					Finish();
				}
			}
		}

		private void Finish()
		{
			beeper.BeepAcknowledge();
			slide = 0;
			characters = 0;
			ProgramState.menuMode = 0;
			ProgramState.musicTrack = 1;
			Sdars.Reset();
			ProgramState.mode = 4;
		}
	}
}
