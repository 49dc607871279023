using System.Collections.Generic;

namespace Game
{
	/* Flood fills over the yards of a body's surface; each fill marks the tiles it visits with a stamp of its own
	 */
	class FloodFillUtil
	{
		private static int[,] visited = new int[0, 0];
		private static int stamp;
		private static readonly Queue<int> queue = new Queue<int>();
		private static readonly int[] DX = { 0, 1, 0, -1 }, DZ = { -1, 0, 1, 0 };

		public static void Reset()
		{
			GameState.floodFillResets++;
		}

		// The free air tile on a yard of this ground nearest to (x, z), the machine's tile, into lastFilledX/Z (-1 none);
		// reaching (cancelFloodOnX, cancelFloodOnZ) sets cancelFlood
		public static void FindLocationToPlace(Entity entity, int x, int z, byte yardGround)
		{
			GameState.lastFilledX = GameState.lastFilledZ = -1;
			Start(entity, x, z);
			while (queue.Count > 0)
			{
				int cell = queue.Dequeue(), cx = cell >> 16, cz = cell & 0xFFFF;
				for (int i = 0; i < 4; i++)
				{
					int nx = cx + DX[i], nz = cz + DZ[i];
					if (!Visit(entity, nx, nz) || entity.GetGroundRaw(nx, nz) != yardGround)
						continue;
					if (nx == GameState.cancelFloodOnX && nz == GameState.cancelFloodOnZ)
						GameState.cancelFlood = true;
					byte air = entity.GetAirRaw(nx, nz);
					if (air == 0 || air == 15)
					{
						GameState.lastFilledX = nx;
						GameState.lastFilledZ = nz;
						queue.Clear();
						return;
					}
					queue.Enqueue(nx << 16 | nz);
				}
			}
		}

		// Every tile on the goods yard connected to (x, z) that holds this tile gets replaceWith; transientResourceCount counts them
		public static void SearchYardForResource(Entity entity, int x, int z, byte tile, byte replaceWith)
		{
			Start(entity, x, z);
			if (entity.GetAirRaw(x, z) == tile)
			{
				entity.SetAirRaw(x, z, replaceWith);
				GameState.transientResourceCount++;
			}
			while (queue.Count > 0)
			{
				int cell = queue.Dequeue(), cx = cell >> 16, cz = cell & 0xFFFF;
				for (int i = 0; i < 4; i++)
				{
					int nx = cx + DX[i], nz = cz + DZ[i];
					if (!Visit(entity, nx, nz) || entity.GetGroundRaw(nx, nz) != 109)
						continue;
					if (entity.GetAirRaw(nx, nz) == tile)
					{
						entity.SetAirRaw(nx, nz, replaceWith);
						GameState.transientResourceCount++;
					}
					queue.Enqueue(nx << 16 | nz);
				}
			}
		}

		// Is there this resource next to (x, z), or on a yard connected to it? The first one found becomes empty
		public static bool UseConnectedResource(Entity entity, int x, int z, byte resource, byte empty)
		{
			Start(entity, x, z);
			while (queue.Count > 0)
			{
				int cell = queue.Dequeue(), cx = cell >> 16, cz = cell & 0xFFFF;
				for (int i = 0; i < 4; i++)
				{
					int nx = cx + DX[i], nz = cz + DZ[i];
					if (!Visit(entity, nx, nz))
						continue;
					byte ground = entity.GetGroundRaw(nx, nz);
					bool yard = ground == 109 || ground == 192 || ground == 196;
					if (entity.GetAirRaw(nx, nz) == resource && (yard || (cx == x && cz == z)))
					{
						entity.SetAirRaw(nx, nz, empty);
						queue.Clear();
						return true;
					}
					if (yard)
						queue.Enqueue(nx << 16 | nz);
				}
			}
			return false;
		}

		private static void Start(Entity entity, int x, int z)
		{
			if (visited.GetLength(0) < entity.GetWidth() || visited.GetLength(1) < entity.GetEditableDepth())
				visited = new int[256, 128];
			stamp++;
			queue.Clear();
			if (Visit(entity, x, z))
				queue.Enqueue(x << 16 | z);
		}

		// Marks the tile visited; false when it is off the map or already visited
		private static bool Visit(Entity entity, int x, int z)
		{
			if (x < 0 || z < 0 || x >= entity.GetWidth() || z >= entity.GetEditableDepth() || visited[x, z] == stamp)
				return false;
			visited[x, z] = stamp;
			return true;
		}
	}
}
