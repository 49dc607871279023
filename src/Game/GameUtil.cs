using System;

namespace Game
{
	/* Moving between views (zoom, perspective, room) and other game-wide helpers
	 */
	class GameUtil
	{
		public static void Transition(int zoom, byte perspective)
		{
			throw new NotImplementedException();
		}

		public static void Transition(int zoom, byte perspective, byte room)
		{
			throw new NotImplementedException();
		}

		public static void SetZoom(int zoom)
		{
			throw new NotImplementedException();
		}

		public static void SetRoom(byte room)
		{
			throw new NotImplementedException();
		}

		public static void ProcessShootingStar()
		{
			throw new NotImplementedException();
		}

		public static void CheckCollectibles()
		{
			throw new NotImplementedException();
		}

		public static ShopItem[] GetRoomMenu(byte room)
		{
			throw new NotImplementedException();
		}
	}
}
