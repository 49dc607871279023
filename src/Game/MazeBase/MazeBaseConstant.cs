namespace Game.MazeBase
{
	/* Constants of the Maze Base arcade game
	 */
	class MazeBaseConstant
	{
		// Points to collect on each of the five levels
		public static readonly int[] POINTS_PER_LEVEL = {5, 7, 9, 11, 13};
	}
}
