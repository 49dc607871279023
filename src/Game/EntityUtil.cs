using System;
using System.Collections.Generic;

namespace Game
{
	/* Operations on a body of a star system
	 */
	class EntityUtil
	{
		private static readonly Random random = new Random();

		// A station, unless the ship is at its petroop pump, which the pump's interface takes
		public static bool CanDockAt(Entity entity)
		{
			return entity != null && entity.type == EntityType.StationType && GameState.transientGroundTile != 126 && GameState.transientAirTile != 126;
		}

		// A pirate port is a station of subtype 1
		public static bool IsPiratePort(System system, Entity entity)
		{
			return entity != null && entity.type == EntityType.StationType && entity.subType == 1;
		}

		// Ratings: 0 science, 1 tourism, 2 production, each 0..255
		public static void ModifyRating(Entity entity, int index, int delta)
		{
			switch (index)
			{
				// The sum is clamped as an int before the cast, so 250 + 10 gives 255 and 3 - 25
				// gives 0 rather than wrapping. An index outside 0..2 changes nothing.
				case 0: entity.ratingScience = (byte) Math.Clamp(entity.ratingScience + delta, 0, 255); break;
				case 1: entity.ratingTourism = (byte) Math.Clamp(entity.ratingTourism + delta, 0, 255); break;
				case 2: entity.ratingProduction = (byte) Math.Clamp(entity.ratingProduction + delta, 0, 255); break;
			}
		}

		// Registers the body's active air tiles that the pool does not hold yet
		public static void CheckForActiveTiles(Entity entity, int systemIndex, int entityIndex)
		{
			ActiveTileUtil.EnsurePool();
			HashSet<int> known = new HashSet<int>();
			for (int i = 0; i < GameState.lastActiveTile; i++)
			{
				ActiveTile tile = GameState.activeTiles[i];
				if (tile.SystemIndex == systemIndex && tile.EntityIndex == entityIndex)
					known.Add(tile.X * 65536 + tile.Z);
			}
			for (int x = 0; x < entity.GetWidth(); x++)
				for (int z = 0; z < entity.GetEditableDepth(); z++)
					if (ActiveTileUtil.AirTileTypeIsActive(entity.GetAirRaw(x, z)) && !known.Contains(x * 65536 + z))
						if (!ActiveTileUtil.Add(new ActiveTile(systemIndex, entityIndex, x, z)))
							return;
		}

		// Clouds drift east and wrap, smoke thins out, birds flutter about and fly off
		public static void ProcessClouds(Entity entity)
		{
			int width = entity.GetWidth(), depth = entity.GetEditableDepth();
			// Unknown types have 0 × 0 maps, and the raw reads below would throw on them.
			if (width == 0)
				return;
			for (int z = 0; z < depth; z++)
			{
				byte last = entity.GetSkyRaw(width - 1, z);
				// Scanning east to west moves each cloud at most one cell per call, because a cell
				// a cloud moves into is never visited again.
				for (int x = width - 1; x > 0; x--)
				{
					if (entity.GetSkyRaw(x - 1, z) == 202 && entity.GetSkyRaw(x, z) == 0)
					{
						entity.SetSkyRaw(x, z, 202);
						entity.SetSkyRaw(x - 1, z, 0);
					}
				}
				// The edge cloud wraps only if it sat there before the shift, so a cloud that has
				// just reached the edge waits one call.
				if (last == 202 && entity.GetSkyRaw(0, z) == 0 && entity.GetSkyRaw(width - 1, z) == 202)
				{
					entity.SetSkyRaw(0, z, 202);
					entity.SetSkyRaw(width - 1, z, 0);
				}
			}
			// 16 random sky cells are checked per call. 201 and 203 vanish. 193 leaves its cell
			// and, 7 times in 8, lands on an empty cell within one step, which may be the same
			// cell; otherwise it is gone.
			for (int i = 0; i < 16; i++)
			{
				int x = random.Next(width), z = random.Next(depth);
				switch (entity.GetSkyRaw(x, z))
				{
					case 201:
					case 203:
						entity.SetSkyRaw(x, z, 0);
						break;
					case 193:
						entity.SetSkyRaw(x, z, 0);
						int toX = x + random.Next(3) - 1, toZ = z + random.Next(3) - 1;
						if (random.Next(8) != 0 && entity.GetSky(toX, toZ) == 0)
							entity.SetSky(toX, toZ, 193);
						break;
				}
			}
		}

		// The tile under the ship: flippable bodies put their front side left of x 0, the others centre it
		public static void UpdateTransientPosition(Entity entity)
		{
			GameState.transientPlayerTileX = GetTileX(entity, GameState.bodyPosX);
			// Body z is centred, so on a planet (depth 64) body z 0 is tile row 32.
			GameState.transientPlayerTileZ = GameState.bodyPosZ + entity.GetEditableDepth() / 2;
		}

		// The tile column of a body position on the current side, and back
		public static int GetTileX(Entity entity, int bodyX)
		{
			int width = entity.GetEditableWidth();
			// Example for a planet (editable width 128): body x -64 is tile 64 on the front and
			// 192 on the back. A station (32) maps body x 0 to tile 16. The side comes from
			// GameState.flipSide, not from the entity's own field.
			return entity.CanFlip() ? bodyX + width + (GameState.flipSide ? width : 0) : bodyX + width / 2;
		}

		public static int GetBodyX(Entity entity, int tileX)
		{
			// This undoes GetTileX on the current side, so front tile 64 of a planet gives body x
			// -64.
			return tileX - GetTileX(entity, 0);
		}
	}
}
