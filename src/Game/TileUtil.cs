using System;

namespace Game
{
	/* What the tiles of a body's surface are, and changes to them
	 */
	class TileUtil
	{
		public static bool IsPassable(byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool IsCargo(byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool IsMinable(byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool IsExtractable(byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool IsMinableOrExtractable(byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool IsTogglable(byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool NeedsGround(byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool IsAddon(int tile)
		{
			throw new NotImplementedException();
		}

		public static bool AirDrawsSpecial(byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool IsGround(byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool IsAdjacentToAir(Entity entity, int x, int z, byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool IsAdjacentToGround(Entity entity, int x, int z, byte tile)
		{
			throw new NotImplementedException();
		}

		public static bool UseConnectedResource(Entity entity, int x, int z, byte resource, byte empty)
		{
			throw new NotImplementedException();
		}

		public static void Add(Entity entity, int x, int z, byte tile)
		{
			throw new NotImplementedException();
		}

		public static byte Destroy(Entity entity, int x, int z)
		{
			throw new NotImplementedException();
		}

		public static byte FindSuperStructure(Entity entity, int x, int z)
		{
			throw new NotImplementedException();
		}

		public static void SpawnWave(Entity entity, int x, int z)
		{
			throw new NotImplementedException();
		}

		public static void ProcessWaves(Entity entity)
		{
			throw new NotImplementedException();
		}
	}
}
