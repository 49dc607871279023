using System;

namespace Game.MazeBase
{
	/* Room 11: the Maze Base arcade game
	 */
	class MazeBaseProcessor
	{
		private Input input;
		private Beeper beeper;

		public MazeBaseProcessor(Input input, Beeper beeper)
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
