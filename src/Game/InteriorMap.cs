using System.Collections.Generic;

namespace Game
{
	/* The 64x64 interior of the ship (x < 29) and the station (x > 29, through the airlock at 29,32), its waypoints and routes, indexed [x, z]
	 */
	static class InteriorMap
	{
		public static readonly short[,] INTERIOR_GEOMETRY = new short[64, 64];
		public static readonly byte[,] INTERIOR_WALL_TEXTURES = new byte[64, 64];
		public static readonly byte[,] INTERIOR_FLOOR_TEXTURES = new byte[64, 64];
		public static readonly byte[,] INTERIOR_CEILING_TEXTURES = new byte[64, 64];

		// {x, z, direction}; 0-22 ship side, 23-40 station side
		public static readonly byte[,] INTERIOR_WAYPOINTS = {
			{4,32,6}, {6,32,6}, {9,32,2}, {13,32,2}, {9,29,4}, {17,32,2}, {19,32,2}, {23,32,2},
			{2,34,5}, {26,32,2}, {17,34,0}, {17,35,0}, {19,27,4}, {9,35,0}, {14,35,0}, {19,30,4},
			{20,35,0}, {17,39,0}, {14,39,0}, {26,35,0}, {20,39,0}, {9,30,4}, {28,32,2}, {30,32,2},
			{36,32,2}, {36,25,4}, {36,41,2}, {41,44,2}, {37,45,2}, {36,45,0}, {39,25,4}, {43,25,4},
			{42,32,2}, {36,37,2}, {47,32,2}, {36,35,6}, {36,22,4}, {43,22,4}, {39,46,2}, {39,22,4},
			{36,28,6}
		};
		// [from, to] = next waypoint, worked out from LINKS
		public static readonly byte[,] INTERIOR_NAV_ROUTES = new byte[41, 41];

		// {x, z, crew slot}
		public static readonly byte[,] QUARTERS_MAP = { {18,25,0}, {20,25,1}, {18,27,2}, {20,27,3}, {18,29,4}, {20,29,5} };

		// {x, z}
		public static readonly byte[,] SCRATCHED_WALL_WINDOWS = { {33,31}, {42,33} };
		public static readonly byte[,] SCRATCHED_DOORS = new byte[0, 2];
		public static readonly byte[,] SCRATCHED_CEILING_WINDOWS = { {38,32}, {39,32}, {40,32}, {41,32} };
		public static readonly byte[,] DEBRIS1 = { {45,32} };
		public static readonly byte[,] DEBRIS2 = new byte[0, 2];
		public static readonly byte[,] NPCS = { {38,43}, {41,47}, {35,39} };

		// Waypoints joined by a straight or diagonal walk
		private static readonly byte[,] LINKS = {
			{0,1}, {0,8}, {1,2}, {2,21}, {21,4}, {2,13}, {2,3}, {3,5}, {5,10}, {10,11}, {11,14}, {11,16},
			{11,17}, {14,18}, {16,20}, {5,6}, {6,15}, {15,12}, {6,7}, {7,9}, {9,19}, {9,22}, {22,23}, {23,24},
			{24,40}, {40,25}, {25,36}, {25,30}, {30,39}, {30,31}, {31,37}, {24,32}, {32,34}, {24,35}, {35,33}, {33,26},
			{26,29}, {29,28}, {28,38}, {28,27}
		};

		// Tile keys of MAP and their {geometry, wall texture, floor texture, ceiling texture}; any other key is void (-1)
		private const string KEYS = ".,:#%1234abcdeVQAWSGDPHRXBYTMKNxO";
		private static readonly byte[,] TILES = {
			{0,0,1,1}, {0,0,2,3}, {0,0,2,2}, {1,1,0,0}, {1,2,0,0}, {1,12,0,0}, {1,16,0,0}, {1,31,0,0}, {1,34,0,0},
			{1,40,0,0}, {1,41,0,0}, {1,42,0,0}, {1,24,0,0}, {1,14,0,0}, {10,73,1,1}, {10,73,1,1}, {2,85,1,1}, {1,3,0,0},
			{2,2,2,3}, {1,23,0,0}, {5,6,2,3}, {3,5,2,3}, {1,13,0,0}, {10,11,2,3}, {14,73,2,3}, {1,27,0,0}, {1,28,0,0},
			{1,29,0,0}, {10,63,2,3}, {10,64,2,3}, {10,66,2,3}, {14,73,2,3}, {1,74,0,0}
		};

		// Rows of tiles from z = MAP_Z, one key a column from x = 0 (ship: bridge west, cargo bay and quarters round the corridor;
		// station: administration and pirate shop north, bank, shops and bar south)
		private const int MAP_Z = 18;
		private static readonly string[] MAP = {
			"                                   %%%",
			"                                   %,S%%%%%%%%",
			"                                   %,%,,,%,,,%",
			"                                   %,%,,,%,,,%",
			"                                   %,%,,,%,,,%",
			"                                   %,%%D%%%P%%",
			"                  ###              %,G%,%%%,%%",
			"                 #Q.Q#             %,,,,,,,,,%",
			"                 #...#             %,%%%%%%%%%",
			"       #abc#     #Q.Q#             %,%",
			"       #...#     #...#             T,%",
			" #######...#     #Q.Q#             %,%",
			" 1....##...#     #...#             %,O",
			" 4....##...#W######.####W####%%%%W%%,%%%%%%%O%%%%",
			" 3...........................A,,,,,,,,::::,,,x,,X%",
			" 4....##...######.########.##%%%%O%%,%%%%%W%%%%%%",
			" 1....##...######.##### #...#      %,%",
			" #######...##.........# #...#      Y,%",
			"       #...##V.VV.VV.V# #...#      %,%",
			"       ##d###V.VV.VV.V# #eee#      %,B",
			"            #V.VV.VV.V#           %%,%",
			"            #V.VV.VV.V#           %N,%",
			"            #V.VV.VV.V#           %%,%",
			"            #########2#            %,H",
			"                                   %,%%%%%%",
			"                                   %,,M,,,%",
			"                                   %,,,,,,%",
			"                                   %,,,,R,%",
			"                                   %%,,,,,%",
			"                                    %,,,,K%",
			"                                    %%%%%%%"
		};

		static InteriorMap()
		{
			Load();
		}

		private static void Load()
		{
			for (int x = 0; x < 64; x++)
			{
				for (int z = 0; z < 64; z++)
				{
					string row = z >= MAP_Z && z - MAP_Z < MAP.Length ? MAP[z - MAP_Z] : "";
					int key = x < row.Length ? KEYS.IndexOf(row[x]) : -1;
					INTERIOR_GEOMETRY[x, z] = key < 0 ? (short) -1 : TILES[key, 0];
					if (key < 0) continue;
					INTERIOR_WALL_TEXTURES[x, z] = TILES[key, 1];
					INTERIOR_FLOOR_TEXTURES[x, z] = TILES[key, 2];
					INTERIOR_CEILING_TEXTURES[x, z] = TILES[key, 3];
				}
			}
			// Routes: a breadth-first search back from every destination
			int count = INTERIOR_WAYPOINTS.GetLength(0);
			for (int to = 0; to < count; to++)
			{
				bool[] reached = new bool[count];
				Queue<int> queue = new Queue<int>();
				reached[to] = true;
				INTERIOR_NAV_ROUTES[to, to] = (byte) to;
				queue.Enqueue(to);
				while (queue.Count > 0)
				{
					int at = queue.Dequeue();
					for (int k = 0; k < LINKS.GetLength(0); k++)
					{
						int next = LINKS[k, 0] == at ? LINKS[k, 1] : LINKS[k, 1] == at ? LINKS[k, 0] : -1;
						if (next < 0 || reached[next]) continue;
						reached[next] = true;
						INTERIOR_NAV_ROUTES[next, to] = (byte) at;
						queue.Enqueue(next);
					}
				}
			}
		}
	}
}
