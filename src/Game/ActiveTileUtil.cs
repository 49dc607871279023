using System;

namespace Game
{
	/* The pool of active tiles (GameState.activeTiles): SystemIndex -1 is a free slot, lastActiveTile is one past the last used one
	 */
	class ActiveTileUtil
	{
		private const int POOL_SIZE = 8192;
		private static int firstFree;

		// The machines, plants and creatures that GameProcessor.ProcessTile has a rule for
		public static bool AirTileTypeIsActive(byte tile)
		{
			switch (tile)
			{
				case 105: case 106: case 107: case 108: case 110: case 111: case 112: case 113: case 117: case 121: case 124: case 157:
				case 114: case 115: case 118: case 119: case 154: case 155: case 158: case 159: case 160:
				case 204: case 205: case 213: case 215: case 217: case 233:
					return true;
				default:
					return false;
			}
		}

		public static void ClearActiveTile(int index)
		{
			GameState.activeTiles[index].SystemIndex = -1;
			if (index < firstFree)
				firstFree = index;
		}

		public static void EnsurePool()
		{
			if (GameState.activeTiles != null)
				return;
			GameState.activeTiles = new ActiveTile[POOL_SIZE];
			for (int i = 0; i < POOL_SIZE; i++)
				GameState.activeTiles[i].SystemIndex = -1;
			GameState.lastActiveTile = firstFree = 0;
		}

		public static void UpdateFirstFree()
		{
			EnsurePool();
			firstFree = -1;
			GameState.lastActiveTile = 0;
			for (int i = 0; i < GameState.activeTiles.Length; i++)
				if (GameState.activeTiles[i].SystemIndex == -1)
				{
					if (firstFree == -1)
						firstFree = i;
				}
				else
				{
					GameState.lastActiveTile = i + 1;
				}
			if (firstFree == -1)
				firstFree = GameState.activeTiles.Length;
		}

		// Puts the tile in the first free slot; false when the pool is full
		public static bool Add(ActiveTile tile)
		{
			EnsurePool();
			while (firstFree < GameState.activeTiles.Length && GameState.activeTiles[firstFree].SystemIndex != -1)
				firstFree++;
			if (firstFree >= GameState.activeTiles.Length)
				return false;
			GameState.activeTiles[firstFree] = tile;
			GameState.lastActiveTile = Math.Max(GameState.lastActiveTile, firstFree + 1);
			GameState.activeTilesDirty = true;
			return true;
		}

		// Orders the used slots by system and body, free slots last, so that the flood fill resets less often
		public static void Sort()
		{
			EnsurePool();
			Array.Sort(GameState.activeTiles, (a, b) => a.SystemIndex == b.SystemIndex ? a.EntityIndex.CompareTo(b.EntityIndex)
				: a.SystemIndex == -1 ? 1 : b.SystemIndex == -1 ? -1 : a.SystemIndex.CompareTo(b.SystemIndex));
			UpdateFirstFree();
			GameState.activeTilesDirty = false;
		}
	}
}
