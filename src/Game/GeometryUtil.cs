/*
 * Rebuilds a Map3D from the 64 by 64 tile grids in GameState, then adds one billboard node for
 * each non-null 3d entity. Calculate walks the grid row by row and hands each wall type to a
 * private Add method. Each Add method receives geometry.lastNode as it stood before its nodes go
 * in, so its face indices count from its own first node, and each one raises GameState.tileCount3d
 * once. GameState.recalculating3dGeometry is true during the rebuild and is cleared on every exit.
 */
namespace Game
{
	/* Utility operations on the 3d geometries
	 */
	class GeometryUtil
	{
		/// <summary>
		/// Replaces the caller's map outright. Before each tile and each entity it compares
		/// lastNode with 2048; on reaching it, it warns and returns with the partial map left in
		/// place.
		/// </summary>
		public static void Calculate(ref Map3D geometry)
		{
			GameState.recalculating3dGeometry = true;

			geometry = new Map3D(2048, 2048, true, true);

			// Counts Add calls rather than tiles, because wall types 11 and 13 make two calls
			// each.
			GameState.tileCount3d = 0;
			bool error = false;
			// Declared outside the loops so the overflow warning can read where the scan stopped.
			int i = 0, j = 0;
			for (i = 0; i < 64 && !error; i ++)
			{
				for (j = 0; j < 64 && !error; j ++)
				{
					if (geometry.lastNode >= 2048)
					{
						error = true;
					}
					else
					{
						short wall = GameState.wall3dTiles[i, j];
						switch (wall)
						{
							case 0:
								break;
							case 1:
								// Type 1 with texture 0 adds nothing, and texture 26 gets the
								// one-edge wall of AddDopefishWallTile.
								if (GameState.texture3dTiles[i, j] == 0) break;
								if (GameState.texture3dTiles[i, j] == 26) AddDopefishWallTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								else AddWallTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
							case 10:
								AddBillboardTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
							// Types 2 and 4 build the same geometry, as do 3 and 5; only
							// InteriorUtil.WallIsPassable tells them apart.
							case 2:
							case 4:
								AddHorizontalTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
							case 3:
							case 5:
								AddLongitudinalTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
							// Draws a four-sided wall with a texture picked from the tile texture,
							// then a centre billboard with the tile's own texture.
							case 11:
								if (GameState.texture3dTiles[i, j] == 22) AddWallTileWithoutCulling(ref geometry, i, j, geometry.lastNode, 25); // Hide parrot
								else AddWallTileWithoutCulling(ref geometry, i, j, geometry.lastNode, 21); // Replace with curtain
								AddBillboardTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
							case 6:
								AddNorthEastTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
							case 7:
								AddSouthEastTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
							case 9:
								AddNorthWestTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
							case 8:
								AddSouthWestTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
							case 12:
								AddWallTileWithoutCulling(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
							// Draws a wall with texture 17, plus a billboard with the tile
							// texture.
							case 13:
							{
								byte texture = GameState.texture3dTiles[i, j];
								if (texture == 62 || texture == 63 || texture == 64 || texture == 65 || texture == 66 || texture == 67 || texture == 68) AddWallTileWithoutCulling(ref geometry, i, j, geometry.lastNode, 17);
								else AddWallTileWithoutCulling(ref geometry, i, j, geometry.lastNode, 17);
								AddBillboardTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
							}
							case 14:
								AddBillboardTile(ref geometry, i, j, geometry.lastNode, GameState.texture3dTiles[i, j]);
								break;
						}
					}
				}
			}

			// Both counters are stepped once more after error is set, so i - 1 and j - 1 name the
			// tile that hit the limit: stopping at (5, 7) leaves j at 8 and i at 6.
			if (error)
			{
				ProgramUtil.Warn(ProgramState.language.GetText("errorNodeOverflow",
				                                                (i - 1).ToString(), (j - 1).ToString()));
				GameState.recalculating3dGeometry = false;
				return;
			}

			// Counts null slots too, so the message gives the array position of the entity that
			// did not fit.
			int entityIndex = 0;
			foreach (Entity3D entity in GameState.entities3d)
			{
				if (entity != null)
				{
					if (geometry.lastNode >= 2048)
					{
						error = true;
						break;
					}
					else
					{
						// Read before the node is added, so it holds that node's index.
						entity.node = geometry.lastNode;
						AddBillboardEntity(ref geometry, entity.tileX, entity.tileZ, geometry.lastNode, MiniGameUtil.GetEntityTextureId(entity));
					}
				}
				entityIndex ++;
			}

			if (error)
			{
				ProgramUtil.Warn(ProgramState.language.GetText("errorNodeOverflow") + "E: " + entityIndex);
				GameState.recalculating3dGeometry = false;
				return;
			}

			GameState.recalculating3dGeometry = false;
		}

		/// <summary>
		/// Adds one node at the tile centre and a one-node face on it; tile (3, 5) gives node (6,
		/// 10).
		/// </summary>
		private static void AddBillboardEntity(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
		{
			geometry.AddNode(x * 2, z * 2,                           x, z);
			geometry.AddFace(nodeStart,                              texture);
			GameState.tileCount3d ++;
		}

		/// <summary>
		/// Adds four corner nodes around the tile centre in doubled units, plus one edge face for
		/// each side whose neighbour is on the map and has a wall value of -1 or more. For tile (3,
		/// 5) the corners are (5, 9), (7, 9), (7, 11) and (5, 11), and the first face, on z = 9,
		/// borders tile (3, 4).
		/// </summary>
		private static void AddWallTile(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
		{
			geometry.AddNode(x * 2 - 1, z * 2 - 1,                   x, z);
			geometry.AddNode(x * 2 + 1, z * 2 - 1,                   x, z);
			geometry.AddNode(x * 2 + 1, z * 2 + 1,                   x, z);
			geometry.AddNode(x * 2 - 1, z * 2 + 1,                   x, z);
			if (z > 0  && GameState.wall3dTiles[x    , z - 1] > -1)  geometry.AddFaceWithCull(       nodeStart,           1 + nodeStart, texture);
			if (x < 63 && GameState.wall3dTiles[x + 1, z    ] > -1)  geometry.AddFaceWithCull(1 + nodeStart,           2 + nodeStart, texture);
			if (z < 63 && GameState.wall3dTiles[x    , z + 1] > -1)  geometry.AddFaceWithCull(2 + nodeStart,           3 + nodeStart, texture);
			if (x > 0  && GameState.wall3dTiles[x - 1, z    ] > -1)  geometry.AddFaceWithCull(3 + nodeStart,              nodeStart, texture);
			GameState.tileCount3d ++;
		}

		/// <summary>
		/// Uses the same nodes and neighbour tests as AddWallTile, with AddFace in place of
		/// AddFaceWithCull.
		/// </summary>
		private static void AddWallTileWithoutCulling(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
		{
			geometry.AddNode(x * 2 - 1, z * 2 - 1,                   x, z);
			geometry.AddNode(x * 2 + 1, z * 2 - 1,                   x, z);
			geometry.AddNode(x * 2 + 1, z * 2 + 1,                   x, z);
			geometry.AddNode(x * 2 - 1, z * 2 + 1,                   x, z);
			if (z > 0  && GameState.wall3dTiles[x    , z - 1] > -1)  geometry.AddFace(       nodeStart,           1 + nodeStart, texture);
			if (x < 63 && GameState.wall3dTiles[x + 1, z    ] > -1)  geometry.AddFace(1 + nodeStart,           2 + nodeStart, texture);
			if (z < 63 && GameState.wall3dTiles[x    , z + 1] > -1)  geometry.AddFace(2 + nodeStart,           3 + nodeStart, texture);
			if (x > 0  && GameState.wall3dTiles[x - 1, z    ] > -1)  geometry.AddFace(3 + nodeStart,              nodeStart, texture);
			GameState.tileCount3d ++;
		}

		/// <summary>
		/// Adds only the first two corners of AddWallTile and at most the face along the z - 1
		/// side.
		/// </summary>
		private static void AddDopefishWallTile(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
		{
			geometry.AddNode(x * 2 - 1, z * 2 - 1,                   x, z);
			geometry.AddNode(x * 2 + 1, z * 2 - 1,                   x, z);
			if (z > 0  && GameState.wall3dTiles[x    , z - 1] > -1)  geometry.AddFaceWithCull(       nodeStart,           1 + nodeStart, texture);
			GameState.tileCount3d ++;
		}

		private static void AddBillboardTile(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
		{
			geometry.AddNode(x * 2, z * 2,                           x, z);
			geometry.AddFace(nodeStart,                              texture);
			GameState.tileCount3d ++;
		}

		/// <summary>
		/// Adds two nodes on x * 2, from z * 2 - 1 to z * 2 + 1, joined by a face in each
		/// direction.
		/// </summary>
		private static void AddHorizontalTile(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
		{
			geometry.AddNode(x * 2, z * 2 - 1,                       x, z);
			geometry.AddNode(x * 2, z * 2 + 1,                       x, z);
			geometry.AddFace(nodeStart,                              1 + nodeStart,                          texture);
			geometry.AddFace(1 + nodeStart,                          nodeStart,                              texture);
			GameState.tileCount3d ++;
		}

		/// <summary>
		/// Works as AddHorizontalTile does, but the nodes lie on z * 2 and span x.
		/// </summary>
		private static void AddLongitudinalTile(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
		{
			geometry.AddNode(x * 2 - 1, z * 2,                       x, z);
			geometry.AddNode(x * 2 + 1, z * 2,                       x, z);
			geometry.AddFace(nodeStart,                              1 + nodeStart,                          texture);
			geometry.AddFace(1 + nodeStart,                          nodeStart,                              texture);
			GameState.tileCount3d ++;
		}

		/// <summary>
		/// Each diagonal method adds one face joining opposite corners of the tile square, in node
		/// order; this one runs from (+1, +1) to (-1, -1).
		/// </summary>
		private static void AddNorthEastTile(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
		{
			geometry.AddNode(x * 2 + 1, z * 2 + 1,                   x, z);
			geometry.AddNode(x * 2 - 1, z * 2 - 1,                   x, z);
			geometry.AddFace(nodeStart,                              1 + nodeStart,                          texture);
			GameState.tileCount3d ++;
		}
		
		/// <summary>
		/// Runs from (+1, -1) to (-1, +1); tile (3, 5) gives (7, 9) to (5, 11).
		/// </summary>
		private static void AddSouthEastTile(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
		{
			geometry.AddNode(x * 2 + 1, z * 2 - 1,                   x, z);
			geometry.AddNode(x * 2 - 1, z * 2 + 1,                   x, z);
			geometry.AddFace(nodeStart,                              1 + nodeStart,                          texture);
			GameState.tileCount3d ++;
		}
		
		/// <summary>
		/// Builds the AddSouthEastTile line with the node order reversed.
		/// </summary>
		private static void AddNorthWestTile(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
		{
			geometry.AddNode(x * 2 - 1, z * 2 + 1,                   x, z);
			geometry.AddNode(x * 2 + 1, z * 2 - 1,                   x, z);
			geometry.AddFace(nodeStart,                              1 + nodeStart,                          texture);
			GameState.tileCount3d ++;
		}
		
		/// <summary>
		/// Builds the AddNorthEastTile line with the node order reversed.
		/// </summary>
		private static void AddSouthWestTile(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
		{
			geometry.AddNode(x * 2 - 1, z * 2 - 1,                   x, z);
			geometry.AddNode(x * 2 + 1, z * 2 + 1,                   x, z);
			geometry.AddFace(nodeStart,                              1 + nodeStart,                          texture);
			GameState.tileCount3d ++;
		}
	}
}
