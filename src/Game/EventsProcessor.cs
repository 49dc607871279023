using System;

namespace Game
{
	/* Events of the cosmos: a new headline beeps, shows on the ticker for HEADLINE_SECONDS of the cosmos's clock, and clears
	 */
	class EventsProcessor
	{
		public const int HEADLINE_SECONDS = 15;

		private Beeper beeper;
		private string lastHeadline;
		private long headlineClock;

		public EventsProcessor(Beeper beeper)
		{
			this.beeper = beeper;
		}

		public void Process()
		{
			if (GameState.headline != lastHeadline)
			{
				lastHeadline = GameState.headline;
				headlineClock = GameState.cosmosClock;
				if (lastHeadline != null)
					beeper.BeepMessage();
			}
			else if (GameState.headline != null && GameState.cosmosClock >= headlineClock + HEADLINE_SECONDS)
			{
				GameState.headline = lastHeadline = null;
			}
		}
	}
}
