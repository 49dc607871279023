using System;

namespace Game
{
	/* The captain's log: a typing mode that keeps the player's notes
	 */
	class CaptainsLogProcessor
	{
		private Input input;

		public CaptainsLogProcessor(Input input)
		{
			this.input = input;
		}

		public void Process()
		{
			throw new NotImplementedException();
		}
	}
}
