using System.Collections.Generic;
using Game.MazeBase;
using Game.RockBlaster;
using Game.Spacejack;

namespace Game
{
	/* Utility operations of the bar's games: Rock Blaster, Maze Base and Spacejack
	 */
	static class MiniGameUtil
	{
		private static readonly global::System.Random random = new global::System.Random();

		// The ship in the middle, no rocks (the processor sends the first wave), no score
		public static void ResetRockBlaster()
		{
			RockBlasterGameState.ship = new SpaceObject { x = RockBlasterConstant.SIZE / 2, y = RockBlasterConstant.SIZE / 2, angle = 0 };
			RockBlasterGameState.rocks = new List<SpaceObject>();
			RockBlasterGameState.shots = new List<SpaceObject>();
			RockBlasterGameState.score = RockBlasterGameState.wave = 0;
			RockBlasterGameState.state = 0;
		}

		// Level 1 with full health: the first map is built at once
		public static void ResetMazeBase()
		{
			MazeBaseGameState.level = MazeBaseGameState.points = MazeBaseGameState.score = 0;
			MazeBaseGameState.health = MazeBaseConstant.START_HEALTH;
			MazeBaseGenerationUtil.CreateNewMap();
		}

		// A shuffled deck, empty hands, waiting for the deal
		public static void ResetSpacejack()
		{
			List<int> deck = new List<int>();
			for (int i = 0; i < 52; i++)
			{
				deck.Insert(random.Next(deck.Count + 1), i);
			}
			SpacejackGameState.deck = deck;
			SpacejackGameState.playerHand = new List<int>();
			SpacejackGameState.barHand = new List<int>();
			SpacejackGameState.state = 0;
			SpacejackGameState.result = null;
		}

		// Aces count 11, or 1 where 11 would go over 21; court cards 10
		public static int GetSpacejackTotal(List<int> hand)
		{
			int total = 0, aces = 0;
			foreach (int card in hand)
			{
				int rank = card % 13;
				total += rank == 0 ? 11 : global::System.Math.Min(rank + 1, 10);
				aces += rank == 0 ? 1 : 0;
			}
			for (; total > 21 && aces > 0; aces--)
			{
				total -= 10;
			}
			return total;
		}

		public static void AddEntity(byte type, int tileX, int tileZ)
		{
			if (GameState.entityCount3d < GameState.entities3d.Length)
			{
				GameState.entities3d[GameState.entityCount3d++] = new Entity3D { type = type, tileX = tileX, tileZ = tileZ };
			}
		}

		// Maze tiles: floor, goal, doors and Jefferies tubes can be walked through; walls and warp cores cannot
		public static bool WallIsPassable(short wall)
		{
			return wall == 0 || (wall >= 16 && wall <= 19);
		}

		public static bool WallIsDoor(short wall)
		{
			return wall == 17 || wall == 18;
		}

		// A tile that has floor on it or beside it; buried walls are not drawn
		public static bool WallIsExposed(int x, int z)
		{
			int size = GameState.floor3dTiles.GetLength(0);
			return GameState.floor3dTiles[x, z] > 0 || (x > 0 && GameState.floor3dTiles[x - 1, z] > 0) || (x < size - 1 && GameState.floor3dTiles[x + 1, z] > 0)
				|| (z > 0 && GameState.floor3dTiles[x, z - 1] > 0) || (z < size - 1 && GameState.floor3dTiles[x, z + 1] > 0);
		}

		// Point, baddie, key and health sprites are wall textures 58 to 61
		public static byte GetEntityTextureId(Entity3D entity)
		{
			return (byte) (58 + entity.type);
		}
	}
}
