using System;

namespace Game
{
	/* Utility operations of the bar's games: Rock Blaster, Maze Base and Spacejack
	 */
	static class MiniGameUtil
	{
		public static void ResetRockBlaster()
		{
			throw new NotImplementedException();
		}

		public static void ResetMazeBase()
		{
			throw new NotImplementedException();
		}

		public static void ResetSpacejack()
		{
			throw new NotImplementedException();
		}

		public static void AddEntity(byte type, int tileX, int tileZ)
		{
			throw new NotImplementedException();
		}

		public static bool WallIsPassable(short wall)
		{
			throw new NotImplementedException();
		}

		public static bool WallIsDoor(short wall)
		{
			throw new NotImplementedException();
		}

		public static bool WallIsExposed(int x, int z)
		{
			throw new NotImplementedException();
		}

		public static byte GetEntityTextureId(Entity3D entity)
		{
			throw new NotImplementedException();
		}
	}
}
