namespace Game
{
	/* State of the tutorial (ProgramState.mode 7)
	 */
	class TutorialState
	{
		public static byte stage, subStage;
		public static string prompt = "";
		public static short promptCharacters;
		public static byte shipDirection;
		public static byte upPresses, downPresses, leftPresses, rightPresses;
		public static int gridX, gridY;
		// Surface of the minor planet
		public static sbyte bodyPosX, bodyPosZ;
		// Star system: 0 minor planet (start), 1 planet at (-32, -12), 2 station at (32, 16)
		public static sbyte systemPosX = 0, systemPosZ = 32;
		public static sbyte targetEntity, inEntity;
		// 0 yard, 1 road, 2 conduit, 3 mine
		public static byte buildMenuChoice;
		public static int cargoChoice;
	}
}
