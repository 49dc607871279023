namespace Game.MazeBase
{
	/* State of the Maze Base arcade game (room 11)
	 */
	class MazeBaseGameState
	{
		public static Map3D geometry;
		// points: collected on this level; score: collected in the whole game
		public static int level, keys, vignetteTicks, points, score, health;
		// 1 playing, 2 game over, 3 won
		public static byte state;
	}
}
