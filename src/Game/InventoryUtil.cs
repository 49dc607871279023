using System;

namespace Game
{
	/* Operations on the cargo bays, GameState.inventory {tile, quantity}
	 */
	class InventoryUtil
	{
		public static void Give(byte tile, short quantity = 1)
		{
			throw new NotImplementedException();
		}

		public static void Take(byte tile, short quantity = 1)
		{
			throw new NotImplementedException();
		}

		public static int GetAmount(byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool Contains(byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool CanAdd(byte tile)
		{
			throw new NotImplementedException();
		}

		public static int GetBay(short tile)
		{
			throw new NotImplementedException();
		}

		public static void Swap(int bayA, int bayB)
		{
			throw new NotImplementedException();
		}

		public static void Jettison(byte tile)
		{
			throw new NotImplementedException();
		}

		public static void BeamDown(Beeper beeper, int bay, Entity entity, int x, int z)
		{
			throw new NotImplementedException();
		}
	}
}
