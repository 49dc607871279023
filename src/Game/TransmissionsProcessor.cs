using System;

namespace Game
{
	/* The transmissions panel: opening it and reading the log
	 */
	class TransmissionsProcessor
	{
		private Input input;

		public TransmissionsProcessor(Input input)
		{
			this.input = input;
		}

		public void Process()
		{
			throw new NotImplementedException();
		}
	}
}
