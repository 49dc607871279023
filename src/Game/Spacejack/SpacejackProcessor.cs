using System;

namespace Game.Spacejack
{
	/* Room 9: the Spacejack card game
	 */
	class SpacejackProcessor
	{
		private Input input;
		private Beeper beeper;

		public SpacejackProcessor(Input input, Beeper beeper)
		{
			this.input = input;
			this.beeper = beeper;
		}

		public void Process()
		{
			throw new NotImplementedException();
		}
	}
}
