using System;

namespace Game
{
	/* What the tiles of a body's surface are, and changes to them
	 */
	class TileUtil
	{
		private static readonly Random random = new Random();

		// Super-structures: {tile made, size, air tile of the ring, air tile of the core}
		public static readonly int[,] SUPER_STRUCTURES = {
			{214, 3, 108, 113}, {206, 5, 123, 123}, {212, 5, 125, 122}, {213, 5, 107, 108}, {215, 5, 110, 111}, {216, 5, 125, 124}
		};

		public const byte WAVE = 200;

		// Air that the ship, creatures and builds may take: vacuum, atmosphere, pollution, gas, a structure's footprint, a plan
		public static bool IsPassable(byte tile)
		{
			return tile == 0 || tile == 15 || tile == 17 || tile == 93 || tile == 218 || tile == 239;
		}

		// What fits in the cargo bay
		public static bool IsCargo(byte tile)
		{
			return (tile >= 1 && tile <= 85 && tile != 15 && tile != 16 && tile != 17 && tile != 20) || tile == 96 || tile == 97 || tile == 114 || tile == 118 || tile == 126
				|| tile == 154 || tile == 158 || (tile >= 127 && tile <= 153) || (tile >= 207 && tile <= 209) || tile == 219 || tile == 220 || (tile >= 236 && tile <= 238);
		}

		// Ore deposits, for mines
		public static bool IsMinable(byte tile)
		{
			return tile >= 2 && tile <= 14;
		}

		// Liquids and gases, for extractors
		public static bool IsExtractable(byte tile)
		{
			return tile == 1 || tile == 11 || tile == 15 || tile == 16 || tile == 17;
		}

		public static bool IsMinableOrExtractable(byte tile)
		{
			return IsMinable(tile) || IsExtractable(tile);
		}

		public static bool IsTogglable(byte tile)
		{
			return (tile >= 86 && tile <= 92) || (tile >= 105 && tile <= 108) || tile == 112 || tile == 113 || tile == 117;
		}

		// Builds that cannot float in the empty space of rocks and gas giants
		public static bool NeedsGround(byte tile)
		{
			return IsGround(tile) || tile == 94 || tile == 111 || tile == 121 || tile == 122 || tile == 123 || tile == 157;
		}

		public static bool IsAddon(int tile)
		{
			return tile >= 145 && tile <= 153;
		}

		public static bool AirDrawsSpecial(byte tile)
		{
			return tile >= 192;
		}

		// Tiles that are built into the ground layer: roads and yards
		public static bool IsGround(byte tile)
		{
			return tile == 104 || tile == 109 || tile == 192 || tile == 196;
		}

		public static bool IsAdjacentToAir(Entity entity, int x, int z, byte tile)
		{
			return entity.GetAir(x, z - 1) == tile || entity.GetAir(x + 1, z) == tile || entity.GetAir(x, z + 1) == tile || entity.GetAir(x - 1, z) == tile;
		}

		public static bool IsAdjacentToGround(Entity entity, int x, int z, byte tile)
		{
			return entity.GetGround(x, z - 1) == tile || entity.GetGround(x + 1, z) == tile || entity.GetGround(x, z + 1) == tile || entity.GetGround(x - 1, z) == tile;
		}

		public static bool UseConnectedResource(Entity entity, int x, int z, byte resource, byte empty)
		{
			return FloodFillUtil.UseConnectedResource(entity, x, z, resource, empty);
		}

		public static void Add(Entity entity, int x, int z, byte tile)
		{
			if (IsGround(tile))
				entity.SetGround(x, z, tile);
			else
				entity.SetAir(x, z, tile);
			// Recorded so that a later check can look for a super-structure around the newest
			// tile.
			GameState.checkForSuperStructureX = x;
			GameState.checkForSuperStructureZ = z;
		}

		// Removes the air tile, or else a built ground (or a hive), and returns what was removed (0 nothing)
		public static byte Destroy(Entity entity, int x, int z)
		{
			byte air = entity.GetAir(x, z), ground = entity.GetGround(x, z);
			// Air 15 counts as nothing here. Air is taken before ground, so one call removes only
			// one layer.
			if (air != 0 && air != 15)
			{
				entity.SetAir(x, z, entity.GetClearTile());
				return air;
			}
			if (IsGround(ground) || ground == 205)
			{
				// Planets are left with 99 and every other body with 98.
				entity.SetGround(x, z, entity.type == EntityType.PlanetType ? (byte) 99 : (byte) 98);
				return ground;
			}
			return 0;
		}

		// The super-structure whose pattern has its top-left corner at (x, z), or 0
		public static byte FindSuperStructure(Entity entity, int x, int z)
		{
			// Rows are tried in table order, and the first match wins.
			for (int i = 0; i < SUPER_STRUCTURES.GetLength(0); i++)
				if (Matches(entity, x, z, SUPER_STRUCTURES[i, 1], (byte) SUPER_STRUCTURES[i, 2], (byte) SUPER_STRUCTURES[i, 3]))
					return (byte) SUPER_STRUCTURES[i, 0];
			return 0;
		}

		private static bool Matches(Entity entity, int x, int z, int size, byte ring, byte core)
		{
			for (int i = 0; i < size; i++)
				for (int j = 0; j < size; j++)
				{
					// The outer ring of the square must hold the ring tile and the inside the core
					// tile; at size 3 that is 8 ring tiles round one core.
					bool edge = i == 0 || j == 0 || i == size - 1 || j == size - 1;
					// A square that runs past the width or the editable depth does not match.
					if (entity.GetAir(x + i, z + j) != (edge ? ring : core) || x + i >= entity.GetWidth() || z + j >= entity.GetEditableDepth())
						return false;
				}
			return true;
		}

		// A wave (in the sky layer) starts on open water now and then
		public static void SpawnWave(Entity entity, int x, int z)
		{
			// One chance in 16 per call, and only on open water (ground 1) with an empty sky.
			if (entity.GetGround(x, z) == 1 && entity.GetSky(x, z) == 0 && random.Next(16) == 0)
				entity.SetSky(x, z, WAVE);
		}

		// Waves roll one tile east and break on anything but open water
		public static void ProcessWaves(Entity entity)
		{
			for (int z = 0; z < entity.GetEditableDepth(); z++)
				for (int x = entity.GetWidth() - 1; x >= 0; x--)
					if (entity.GetSkyRaw(x, z) == WAVE)
					{
						entity.SetSkyRaw(x, z, 0);
						// A wave moves on 3 times in 4, and only onto open water with an empty
						// sky; otherwise it is gone.
						if (entity.GetGround(x + 1, z) == 1 && entity.GetSky(x + 1, z) == 0 && random.Next(4) != 0)
							entity.SetSky(x + 1, z, WAVE);
					}
		}
	}
}
