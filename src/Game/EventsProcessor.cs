using System;

namespace Game
{
	/* Events of the cosmos: headlines and what happens by chance
	 */
	class EventsProcessor
	{
		private Beeper beeper;

		public EventsProcessor(Beeper beeper)
		{
			this.beeper = beeper;
		}

		public void Process()
		{
			throw new NotImplementedException();
		}
	}
}
