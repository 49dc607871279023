namespace Game.MazeBase
{
	/* State of the Maze Base arcade game (room 11)
	 */
	class MazeBaseGameState
	{
		public static Map3D geometry;
		public static int level, keys, vignetteTicks;
		// 1 playing
		public static byte state;
	}
}
