namespace Game.MazeBase
{
	/* Constants of the Maze Base arcade game
	 */
	class MazeBaseConstant
	{
		// Points to collect on each of the five levels
		public static readonly int[] POINTS_PER_LEVEL = {5, 7, 9, 11, 13};
		public const int LEVELS = 5, START_HEALTH = 3, MAX_HEALTH = 5;
		// Frames of the red border after a hit; milliseconds between the baddies' steps; how far they sense the player
		public const int HIT_TICKS = 40, BADDIE_STEP_MILLIS = 600, BADDIE_RANGE = 6;
		// Graphics3D's fog offsets for the walls and for the floor and ceiling
		public const int WALL_FOG = -40, FLOOR_FOG = 36;
	}
}
