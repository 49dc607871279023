using System;

namespace Game
{
	/* The 64x64 interior of the ship (x < 32) and the station (x >= 32), its waypoints and routes, indexed [x, z]
	 */
	static class InteriorMap
	{
		public static readonly short[,] INTERIOR_GEOMETRY = new short[64, 64];
		public static readonly byte[,] INTERIOR_WALL_TEXTURES = new byte[64, 64];
		public static readonly byte[,] INTERIOR_FLOOR_TEXTURES = new byte[64, 64];
		public static readonly byte[,] INTERIOR_CEILING_TEXTURES = new byte[64, 64];

		// {x, z, direction}; 0-22 ship side, 23-40 station side
		public static readonly byte[,] INTERIOR_WAYPOINTS = new byte[41, 3];
		// [from, to] = next waypoint
		public static readonly byte[,] INTERIOR_NAV_ROUTES = new byte[41, 41];

		// {x, z, crew slot}
		public static readonly byte[,] QUARTERS_MAP = new byte[6, 3];

		// {x, z}
		public static readonly byte[,] SCRATCHED_WALL_WINDOWS = new byte[0, 2];
		public static readonly byte[,] SCRATCHED_DOORS = new byte[0, 2];
		public static readonly byte[,] SCRATCHED_CEILING_WINDOWS = new byte[0, 2];
		public static readonly byte[,] DEBRIS1 = new byte[0, 2];
		public static readonly byte[,] DEBRIS2 = new byte[0, 2];
		public static readonly byte[,] NPCS = new byte[0, 2];

		static InteriorMap()
		{
			Load();
		}

		private static void Load()
		{
			throw new NotImplementedException();
		}
	}
}
