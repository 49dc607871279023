/*
 * Turns the tile grids into a new Map3D. The first pass adds wall and billboard tiles for every
 * exposed wall square; the second adds one billboard per entity and records its first node. Nodes
 * are appended in order, so each helper receives geometry.lastNode as the index its own nodes will
 * start at. GameState.recalculating3dGeometry stays true for the whole build and is cleared on
 * each exit. Reaching 2048 nodes logs a warning and stops, leaving the geometry partial.
 */
namespace Game.MazeBase
{
    internal class MazeBaseGeometryUtil
    {
        public static void Calculate(ref Map3D geometry)
        {
            GameState.recalculating3dGeometry = true;

            // The ref parameter lets the caller's stored geometry be replaced, not edited; the
            // tile counter restarts with it.
            geometry = new Map3D(2048, 2048, true, true);
            GameState.tileCount3d = 0;

            bool overflowed = false;

            int i;
            int k = 0;

            for (i = 0; i < 20 && !overflowed; i++)
            {
                for (k = 0; k < 20 && !overflowed; k++)
                {
                    if (geometry.lastNode >= 2048)
                    {
                        overflowed = true;
                        continue;
                    }

                    // Squares that MiniGameUtil.WallIsExposed rejects get no geometry at all.
                    if (!MiniGameUtil.WallIsExposed(i, k))
                    {
                        continue;
                    }

                    switch (GameState.wall3dTiles[i, k])
                    {
                        case 15:
                        {
                            // Texture 51, which CreateNewMap paints per tile, appears where i is a
                            // multiple of 5 and k is even. For example (10,4) gets 51 while (10,3)
                            // gets 49.
                            AddWallTile(ref geometry, i, k, geometry.lastNode, i % 5 == 0 && k % 2 == 0 ? (byte)51 : (byte)49);
                            break;
                        }
                                
                        case 16:
                        {
                            AddBillboardTile(ref geometry, i, k, geometry.lastNode, 50);
                            break;
                        }

                        case 17:
                        {
                            AddWallTile(ref geometry, i, k, geometry.lastNode, 52);
                            break;
                        }

                        case 18:
                        {
                            AddWallTile(ref geometry, i, k, geometry.lastNode, 53);
                            break;
                        }

                        case 19:
                        {
                            AddWallTile(ref geometry, i, k, geometry.lastNode, 54);
                            break;
                        }

                        case 20:
                        {
                            AddWallTile(ref geometry, i, k, geometry.lastNode, 55);
                            // lastNode is read again after the wall's four corners are added, so
                            // the billboard node follows them.
                            AddBillboardTile(ref geometry, i, k, geometry.lastNode, 56);
                            break;
                        }

                        case 21:
                        {
                            AddWallTile(ref geometry, i, k, geometry.lastNode, 57);
                            break;
                        }

                        default:
                        {
                            // Open squares and any other value add nothing.
                            continue;
                        }
                    }
                }
            }

            // An overflow in the tile pass returns before any entity is given a node.
            if (overflowed)
            {
                ProgramUtil.Warn(ProgramState.language.GetText("errorNodeOverflow", i, k));

                GameState.recalculating3dGeometry = false;
                return;
            }

            int j = 0;

            foreach (Entity3D entity in GameState.entities3d)
            {
                if (entity != null)
                {
                    if (geometry.lastNode >= 2048)
                    {
                        overflowed = true;
                        break;
                    }

                    // entity.node becomes the index of the billboard node added on the next line.
                    entity.node = geometry.lastNode;
                    AddBillboardTile(ref geometry, entity.tileX, entity.tileZ, geometry.lastNode, MiniGameUtil.GetEntityTextureId(entity));
                }

                // j counts every slot, null or not, so the warning reports the slot index where
                // the overflow happened.
                j++;
            }

            if (overflowed)
            {
                ProgramUtil.Warn(ProgramState.language.GetText("errorNodeOverflow") + "E: " + j);

                GameState.recalculating3dGeometry = false;
                return;
            }

            GameState.recalculating3dGeometry = false;
        }

        /// <summary>
        /// Adds the four corners of a 2x2 square centred on (2x, 2z). For x=3, z=4 these are (5,7),
        /// (7,7), (7,9) and (5,9). Each edge gets a face only if the neighbouring tile on that side
        /// is inside the grid, has a wall value above -1 and a floor above 0. Edges 0-1, 1-2, 2-3
        /// and 3-0 face z-1, x+1, z+1 and x-1.
        /// </summary>
        private static void AddWallTile(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
        {
            geometry.AddNode(x * 2.0f - 1, z * 2.0f - 1, x, z);
            geometry.AddNode(x * 2.0f + 1, z * 2.0f - 1, x, z);
            geometry.AddNode(x * 2.0f + 1, z * 2.0f + 1, x, z);
            geometry.AddNode(x * 2.0f - 1, z * 2.0f + 1, x, z);

            if (z > 0 && GameState.wall3dTiles[x, z - 1] > -1 && GameState.floor3dTiles[x, z - 1] > 0)
            {
                geometry.AddFaceWithCull(nodeStart, 1 + nodeStart, texture);
            }

            if (x < 19 && GameState.wall3dTiles[x + 1, z] > -1 && GameState.floor3dTiles[x + 1, z] > 0)
            {
                geometry.AddFaceWithCull(1 + nodeStart, 2 + nodeStart, texture);
            }

            if (z < 19 && GameState.wall3dTiles[x, z + 1] > -1 && GameState.floor3dTiles[x, z + 1] > 0)
            {
                geometry.AddFaceWithCull(2 + nodeStart, 3 + nodeStart, texture);
            }

            if (x > 0 && GameState.wall3dTiles[x - 1, z] > -1 && GameState.floor3dTiles[x - 1, z] > 0)
            {
                geometry.AddFaceWithCull(3 + nodeStart, nodeStart, texture);
            }

            GameState.tileCount3d++;
        }

        /// <summary>
        /// Adds a single node at the tile centre with one face, and counts as a tile, so a warp
        /// core adds two to tileCount3d.
        /// </summary>
        private static void AddBillboardTile(ref Map3D geometry, int x, int z, int nodeStart, byte texture)
        {
            geometry.AddNode(x * 2.0f - 0, z * 2.0f - 0, x, z);

            geometry.AddFace(nodeStart, texture);

            GameState.tileCount3d++;
        }
    }
}
