using System;

namespace Game.RockBlaster
{
	/* Room 7: the Rock Blaster arcade game
	 */
	class RockBlasterProcessor
	{
		private Input input;
		private Beeper beeper;

		public RockBlasterProcessor(Input input, Beeper beeper)
		{
			this.input = input;
			this.beeper = beeper;
		}

		public void Process()
		{
			throw new NotImplementedException();
		}

		public void ResetGame()
		{
			throw new NotImplementedException();
		}
	}
}
