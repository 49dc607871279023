using System;

namespace Game
{
	/* The star system view (zoom 100): choosing a body, flying to it, zooming in and out; the orbits keep turning
	 */
	class SystemProcessor
	{
		private Input input;
		private Beeper beeper;

		public SystemProcessor(Input input, Beeper beeper)
		{
			this.input = input;
			this.beeper = beeper;
		}

		public void Process()
		{
			throw new NotImplementedException();
		}

		public void ProcessInBackground()
		{
			throw new NotImplementedException();
		}

		public void ProcessTimers(System system, long currentTime)
		{
			throw new NotImplementedException();
		}
	}
}
