using System;

namespace Game
{
	/* Makes the maps of the bodies (and, later, whole cosmoses)
	 */
	class CosmosGenerator
	{
		private static readonly Random random = new Random();

		// Bare ground with min to max ore deposits and as many loose raw materials; hot: lava fields too
		public static void GenerateBarrenPlanetMap(Entity entity, bool atmosphere, bool life, int minFeatures, int maxFeatures, bool hot)
		{
			byte bare = entity.type == 3 ? (byte) 99 : (byte) 98;
			FillMap(entity, bare, atmosphere);
			int features = random.Next(minFeatures, maxFeatures + 1);
			for (int i = 0; i < features; i++)
			{
				AddBlob(entity, (byte) random.Next(2, 15), bare, 1 + random.Next(4));
				PlaceOnFreeGround(entity, (byte) random.Next(2, 15));
			}
			if (hot)
				for (int i = 0; i < features; i++)
					AddBlob(entity, 20, bare, 2 + random.Next(6));
			if (life)
				AddLife(entity, bare, features);
		}

		// Water (1) with min to max islands (99) and their shores (102)
		public static void GenerateWaterWorldPlanetMap(Entity entity, bool atmosphere, bool life, int minIslands, int maxIslands)
		{
			FillMap(entity, 1, atmosphere);
			int islands = random.Next(minIslands, maxIslands + 1);
			for (int i = 0; i < islands; i++)
				AddBlob(entity, 99, 1, 3 + random.Next(10));
			for (int x = 0; x < entity.GetWidth(); x++)
				for (int z = 0; z < entity.GetEditableDepth(); z++)
					if (entity.GetGroundRaw(x, z) == 1 && (entity.GetGround(x - 1, z) == 99 || entity.GetGround(x + 1, z) == 99 || entity.GetGround(x, z - 1) == 99 || entity.GetGround(x, z + 1) == 99))
						entity.SetGroundRaw(x, z, 102);
			if (life)
				AddLife(entity, 99, islands);
		}

		// A petroop pump (126) on free dry ground
		public static void GeneratePlanetPetroopStation(Entity entity, bool withYard)
		{
			PlaceOnFreeGround(entity, 126);
		}

		// Clouds (202) in the sky layer, each tile with the chance density / 256
		public static void GenerateSkyMap(Entity entity, byte density)
		{
			for (int x = 0; x < entity.GetWidth(); x++)
				for (int z = 0; z < entity.GetEditableDepth(); z++)
					entity.SetSkyRaw(x, z, random.Next(256) < density ? (byte) 202 : (byte) 0);
		}

		public static void GenerateRocksMap(Entity entity)
		{
			throw new NotImplementedException();
		}

		public static string[] GetMessages()
		{
			throw new NotImplementedException();
		}

		private static void FillMap(Entity entity, byte ground, bool atmosphere)
		{
			entity.clearTile = atmosphere ? (byte) 15 : (byte) 0;
			for (int x = 0; x < entity.GetWidth(); x++)
				for (int z = 0; z < entity.GetEditableDepth(); z++)
				{
					entity.SetGroundRaw(x, z, ground);
					entity.SetAirRaw(x, z, entity.clearTile);
					entity.SetSkyRaw(x, z, 0);
				}
		}

		// A round patch of tile at a random place, over the tiles that are onlyOn
		private static void AddBlob(Entity entity, byte tile, byte onlyOn, int radius)
		{
			int centreX = random.Next(entity.GetWidth()), centreZ = random.Next(entity.GetEditableDepth());
			for (int x = -radius; x <= radius; x++)
				for (int z = -radius; z <= radius; z++)
					if (x * x + z * z <= radius * radius && entity.GetGround(centreX + x, centreZ + z) == onlyOn)
						entity.SetGround(centreX + x, centreZ + z, tile);
		}

		// Grass (100) and forest (101) on the given ground
		private static void AddLife(Entity entity, byte onlyOn, int count)
		{
			for (int i = 0; i < count; i++)
			{
				AddBlob(entity, 100, onlyOn, 2 + random.Next(6));
				AddBlob(entity, 101, onlyOn, 1 + random.Next(4));
			}
		}

		private static void PlaceOnFreeGround(Entity entity, byte tile)
		{
			for (int tries = 0; tries < 1000; tries++)
			{
				int x = random.Next(entity.GetWidth()), z = random.Next(entity.GetEditableDepth());
				byte ground = entity.GetGroundRaw(x, z);
				if (ground != 0 && ground != 1 && ground != 102 && entity.GetAirRaw(x, z) == entity.GetClearTile())
				{
					entity.SetAirRaw(x, z, tile);
					return;
				}
			}
		}
	}
}
