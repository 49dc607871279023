using System;

namespace Game
{
	/* The pool of active tiles (GameState.activeTiles)
	 */
	class ActiveTileUtil
	{
		public static bool AirTileTypeIsActive(byte tile)
		{
			throw new NotImplementedException();
		}

		public static void ClearActiveTile(int index)
		{
			throw new NotImplementedException();
		}

		public static void UpdateFirstFree()
		{
			throw new NotImplementedException();
		}

		public static void Sort()
		{
			throw new NotImplementedException();
		}
	}
}
