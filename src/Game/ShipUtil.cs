using System;

namespace Game
{
	/* Operations on the player's ship and the other ships of the cosmos
	 */
	class ShipUtil
	{
		public static void ResetBridge()
		{
			throw new NotImplementedException();
		}

		public static void AddLeftBridgeChat(string text, int crewIndex)
		{
			throw new NotImplementedException();
		}

		public static void AddRightBridgeChat(string text, int crewIndex)
		{
			throw new NotImplementedException();
		}

		public static void Destroy(int cause)
		{
			throw new NotImplementedException();
		}

		public static void AddRandomDamage(int count)
		{
			throw new NotImplementedException();
		}

		public static bool Add(int crewIndex)
		{
			throw new NotImplementedException();
		}

		public static void ProcessShips()
		{
			throw new NotImplementedException();
		}

		public static void ProcessSelfDestructCountdown(Beeper beeper)
		{
			throw new NotImplementedException();
		}
	}
}
