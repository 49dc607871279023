using System.Collections.Generic;

namespace Game.RockBlaster
{
	/* State of the Rock Blaster arcade game (room 7)
	 */
	class RockBlasterGameState
	{
		public static SpaceObject ship;
		public static List<SpaceObject> rocks, shots;
		public static int score, wave;
		// 0 playing, 1 game over
		public static byte state;
	}
}
