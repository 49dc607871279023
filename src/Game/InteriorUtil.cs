/*
 * Builds and updates the 64 by 64 interior tile grids in GameState and the spaceStationMap
 * geometry made from them. SetUp3DInterior copies the InteriorMap tables into fresh grids, lets
 * GeometryUtil.Calculate build the faces, and then runs the Update methods, which retexture
 * existing faces to show cargo, crew, collectibles and the countdown. ChangeTile writes the grids
 * and retextures the faces on one tile without rebuilding geometry; InitialiseStation and
 * InitialiseShip use it for their wall edits.
 */
using System;

namespace Game
{
	/* Utility operations relevant to the 3d interiors
	 */
	class InteriorUtil
	{
		private static readonly Random random = new Random();

		/// <summary>
		/// Two tiles depend on inSystem + inEntity. For 4 and 3 the sum is 7, which is odd, giving
		/// texture 13 at (37, 41); 7 % 3 is 1, giving 11 at (40, 45).
		/// </summary>
		public static void InitialiseStation()
		{
			ChangeTile(GameState.spaceStationMap, 29, 32,                4, 84);
			ChangeTile(GameState.spaceStationMap, 37, 41,               (GameState.inSystem + GameState.inEntity) % 2 == 0 ? (byte) 6 : (byte) 13);
			ChangeTile(GameState.spaceStationMap, 40, 45, (GameState.inSystem + GameState.inEntity) % 3 == 2 ? (byte) 73 : (byte) 11);

			System currentSystem    = PlayerUtil.GetCurrentSystem();
			Entity currentEntity = PlayerUtil.GetCurrentEntity(currentSystem);
			bool isPiratePort = EntityUtil.IsPiratePort(currentSystem, currentEntity);

			GameState.magic                                = false;
			// The first two calls also change wall types, but the faces keep their shape; a new
			// type reaches the geometry only when Calculate runs again.
			ChangeTile(GameState.spaceStationMap, 43, 23,               isPiratePort ? (short) 5 : (short) 3, isPiratePort ? (byte) 15 : (byte) 5);
			ChangeTile(GameState.spaceStationMap, 39, 23,               isPiratePort ? (short) 3 : (short) 5, isPiratePort ? (byte) 8 : (byte) 6);
			ChangeTile(GameState.spaceStationMap, 37, 24,                                                     isPiratePort ? (byte) 80 : (byte) 23);

			for (int k = 0; k < InteriorMap.SCRATCHED_WALL_WINDOWS.GetLength(0); k ++)                   ChangeTile(GameState.spaceStationMap, InteriorMap.SCRATCHED_WALL_WINDOWS[k, 0],   InteriorMap.SCRATCHED_WALL_WINDOWS[k, 1],   isPiratePort ? (byte) 7 : (byte) 3);
			for (int k = 0; k < InteriorMap.SCRATCHED_DOORS.GetLength(0); k ++)                          ChangeTile(GameState.spaceStationMap, InteriorMap.SCRATCHED_DOORS[k, 0],          InteriorMap.SCRATCHED_DOORS[k, 1],          isPiratePort ? (byte) 8 : (byte) 5);
			for (int k = 0; k < InteriorMap.SCRATCHED_CEILING_WINDOWS.GetLength(0); k ++)                GameState.ceiling3dTiles[  InteriorMap.SCRATCHED_CEILING_WINDOWS[k, 0],        InteriorMap.SCRATCHED_CEILING_WINDOWS[k, 1]] =             isPiratePort ? (byte) 8 : (byte) 2;

			for (int k = 0; k < InteriorMap.DEBRIS1.GetLength(0); k ++)                                 ChangeTile(GameState.spaceStationMap, InteriorMap.DEBRIS1[k, 0],                  InteriorMap.DEBRIS1[k, 1],                  isPiratePort ? (byte) 70 : (byte) 73);
			for (int k = 0; k < InteriorMap.DEBRIS2.GetLength(0); k ++)                                 ChangeTile(GameState.spaceStationMap, InteriorMap.DEBRIS2[k, 0],                  InteriorMap.DEBRIS2[k, 1],                  isPiratePort ? (byte) 71 : (byte) 73);

			if (isPiratePort)
			{
				// Each NPC tile becomes type 0, for which Calculate builds nothing.
				for (int k = 0; k < InteriorMap.NPCS.GetLength(0); k ++)                                 ChangeTile(GameState.spaceStationMap, InteriorMap.NPCS[k, 0],                     InteriorMap.NPCS[k, 1],                     0, 73);
			}

			// Tiles are picked from the static INTERIOR_WALL_TEXTURES table, not the current grid,
			// so the same tiles are hit on every call. random.Next(3) gives 0 to 2, so each tile
			// gets 74, 75 or 76, or 77 in a pirate port.
			for (int k = 0; k < 64; k ++)
			{
				for (int j = 0; j < 64; j ++)
				{
					if (InteriorMap.INTERIOR_WALL_TEXTURES[k, j] == 74 || InteriorMap.INTERIOR_WALL_TEXTURES[k, j] == 75 || InteriorMap.INTERIOR_WALL_TEXTURES[k, j] == 76)
					{
						ChangeTile(GameState.spaceStationMap, k, j, isPiratePort ? (byte) 77 : (byte) (74 + random.Next(3)));
					}
				}
			}
		}

		/// <summary>
		/// InitialiseStation puts type 4 with texture 84 at (29, 32); here the tile becomes type 2
		/// with 85, which WallIsPassable rejects.
		/// </summary>
		public static void InitialiseShip()
		{
			ChangeTile(GameState.spaceStationMap, 29, 32, 2, 85);
		}

		public static void UpdateInteriorCargoBay()
		{
			// Scans until the first null face and retextures only one-node faces standing in tiles
			// x 13 to 21, z 36 to 40.
			foreach (Face3D face in GameState.spaceStationMap.faces)
			{
				if (face == null) break;
				if (face.nodeIndexB != -1) continue;
				int x = GameState.spaceStationMap.nodes[face.nodeIndexA].tileX;
				int z = GameState.spaceStationMap.nodes[face.nodeIndexA].tileZ;
				if (x < 13 || z < 36 || x > 21 || z > 40) continue;
				// The inventory row is z - 36 plus a column offset, so a face at (18, 38) shows
				// inventory[17, 0]; columns without a case read rows 0 to 4.
				switch (x)
				{
					case 15:  face.textureIndex = GetCargoTexture(GameState.inventory[z - 36 +  5, 0]); break;
					case 16:  face.textureIndex = GetCargoTexture(GameState.inventory[z - 36 + 10, 0]); break;
					case 18:  face.textureIndex = GetCargoTexture(GameState.inventory[z - 36 + 15, 0]); break;
					case 19:  face.textureIndex = GetCargoTexture(GameState.inventory[z - 36 + 20, 0]); break;
					case 21:  face.textureIndex = GetCargoTexture(GameState.inventory[z - 36 + 25, 0]); break;
					default:  face.textureIndex = GetCargoTexture(GameState.inventory[z - 36     , 0]); break;
				}
			}
		}

		/// <summary>
		/// Ranges are tested in order, so negative values also get 43. For example, 100 gives 45,
		/// 97 gives 72, and 154 or more gives 48.
		/// </summary>
		private static int GetCargoTexture(short cargoType)
		{
			if      (cargoType == 0)   return 73; // Empty
			else if (cargoType < 32)   return 43; // Waste
			else if (cargoType < 86)   return 44; // Oxygen
			else if (cargoType < 114)
			{
				if (cargoType == 97)   return 72; // Incorrect fuel type
				return 45;                        // Proper fuel
			}
			else if (cargoType < 145)  return 46; // Passengers
			else if (cargoType < 154)  return 47; // Proper size weapon piece
			else                       return 48; // Wrong size weapon piece
		}

		public static void UpdateInteriorReadyroomShelves()
		{
			// Each call starts from new Texture objects built from emptyShelves.
			Resource.wallTextures[40] = new Texture(Resource.emptyShelves);
			Resource.wallTextures[41] = new Texture(Resource.emptyShelves);
			Resource.wallTextures[42] = new Texture(Resource.emptyShelves);

			bool collectibleFound = false;
			// Collectible i goes on texture 40 + (i / 3) % 3 at x = (i % 3) * 11, with y 14 for i
			// below 9 and y 0 from 9 up. For example, i = 7 lands on 42 at (11, 14), and i = 15
			// lands on 42 at (0, 0).
			for (byte i = 0; i < 16; i ++)
			{
				if (AttributeUtil.Contains(GameState.collectibles, (byte) (i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT)))
				{
					collectibleFound = true;
					if      (i <  3) Resource.wallTextures[40].DrawOn(Resource.items[i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT], i % 3 * 11,14);
					else if (i <  6) Resource.wallTextures[41].DrawOn(Resource.items[i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT], i % 3 * 11,14);
					else if (i <  9) Resource.wallTextures[42].DrawOn(Resource.items[i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT], i % 3 * 11,14);
					else if (i < 12) Resource.wallTextures[40].DrawOn(Resource.items[i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT], i % 3 * 11, 0);
					else if (i < 15) Resource.wallTextures[41].DrawOn(Resource.items[i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT], i % 3 * 11, 0);
					else             Resource.wallTextures[42].DrawOn(Resource.items[i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT], i % 3 * 11, 0);
				}
			}
			// With no collectibles, one cobweb is drawn on each shelf texture.
			if (!collectibleFound)
			{
				Resource.wallTextures[40].DrawOn(Resource.cobweb, 0,  0);
				Resource.wallTextures[41].DrawOn(Resource.cobweb, 11,14);
				Resource.wallTextures[42].DrawOn(Resource.cobweb, 22, 0);
			}
		}

		public static void UpdateInteriorCountdownReadout()
		{
			// Texture 34 gets a new Texture from a base image on each call. A countdown of 37
			// draws 3 at x 12 and 7 at x 16, while 5 draws only at x 16.
			if (GameState.destructionSystemOn && GameState.destructionCountdown > 0)
			{
				Resource.wallTextures[34] = new Texture(Resource.emptyShipWall2);
				if (GameState.destructionCountdown > 9)
				{
					Resource.wallTextures[34].DrawOn(Resource.numbers[GameState.destructionCountdown / 10], 12, 3);
					Resource.wallTextures[34].DrawOn(Resource.numbers[GameState.destructionCountdown % 10], 16, 3);
				}
				else
				{
					Resource.wallTextures[34].DrawOn(Resource.numbers[GameState.destructionCountdown], 16, 3);
				}
				// The else branch sets the same flags the other way and swaps texture 31 back to
				// safeShipCentreView.
				Resource.wallTextures[34].animated = false;
				Resource.wallTextures[12].animated = true;
				Resource.wallTextures[16].animated = true;
				Resource.wallTextures[31] = Resource.wallTextures[81];
			}
			else
			{
				Resource.wallTextures[34] = new Texture(Resource.safeShipWall2);
				Resource.wallTextures[34].animated = true;
				Resource.wallTextures[12].animated = false;
				Resource.wallTextures[16].animated = false;
				Resource.wallTextures[31] = Resource.safeShipCentreView;
			}
		}

		public static void UpdateInteriorQuarters()
		{
			foreach (Face3D face in GameState.spaceStationMap.faces)
			{
				if (face == null) break;
				if (face.nodeIndexB != -1) continue;
				int x = GameState.spaceStationMap.nodes[face.nodeIndexA].tileX;
				int z = GameState.spaceStationMap.nodes[face.nodeIndexA].tileZ;
				if (x < 18 || z < 25 || x > 20 || z > 29) continue;
				// Only tiles x 18 to 20, z 25 to 29 reach this loop, which matches the face's tile
				// against the six QUARTERS_MAP rows of x, z and crew index. Crew type 0 gives
				// texture 73, as GetCargoTexture does for an empty slot.
				for (int i = 0; i < 6; i ++)
				{
					if (x == InteriorMap.QUARTERS_MAP[i, 0] && z == InteriorMap.QUARTERS_MAP[i, 1])
					{
						if (GameState.crew[InteriorMap.QUARTERS_MAP[i, 2], Constant.CREW_KEY_TYPE] == 0)
						{
							face.textureIndex = 73;
						}
						else
						{
							face.textureIndex = CrewUtil.GetCrewTexture(GameState.crew[InteriorMap.QUARTERS_MAP[i, 2], Constant.CREW_KEY_TYPE]);
						}
						break;
					}
				}
			}
		}

		public static void SetUp3DInterior()
		{
			// entities3d starts with 128 null slots, so the Calculate call below adds no entity
			// billboards.
			GameState.wall3dTiles      = new short[64, 64];
			GameState.floor3dTiles     = new byte[64, 64];
			GameState.ceiling3dTiles   = new byte[64, 64];
			GameState.texture3dTiles   = new byte[64, 64];
			GameState.entities3d       = new Entity3D[128];

			// The offsets centre a 120 by 60 area; for example, a screen 200 wide gives 40.
			Graphics3D.SetUp(120, 60, (ProgramState.screenWidth - 120) / 2, (ProgramState.screenHeight - 60) / 2);
			for (int i = 0; i < 64; i ++)
			{
				for (int j = 0; j < 64; j ++)
				{
					GameState.wall3dTiles[i, j]    = InteriorMap.INTERIOR_GEOMETRY[i, j];
					GameState.floor3dTiles[i, j]   = InteriorMap.INTERIOR_FLOOR_TEXTURES[i, j];
					GameState.ceiling3dTiles[i, j] = InteriorMap.INTERIOR_CEILING_TEXTURES[i, j];
					GameState.texture3dTiles[i, j] = InteriorMap.INTERIOR_WALL_TEXTURES[i, j];
				}
			}
			// The Update calls retexture faces, so they must run after Calculate.
			GeometryUtil.Calculate(ref GameState.spaceStationMap);
			UpdateInteriorCargoBay();
			UpdateInteriorQuarters();
			UpdateInteriorReadyroomShelves();
			UpdateInteriorCountdownReadout();
			// doubleFov is twice fov, and fovOverlap is fov plus 2.
			GameState.fov                  = 100.62241826252883;
			GameState.fovOverlap           = 102.62241826252883;
			GameState.doubleFov            = 201.24483652505765;
		}

		// This function supports diagonal walls as argument
		public static bool TileIsDiagonal(int x, int z)
		{
			// Types 6 to 9 are Calculate's corner-to-corner walls; type 10, which Calculate builds
			// as a billboard, also counts.
			short tileType = GameState.wall3dTiles[x, z];
			switch (tileType)
			{
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
					return true;
				default:
					return false;
			}
		}

		public static bool TileIsPassable(int x, int z)
		{
			return WallIsPassable(GameState.wall3dTiles[x, z]);
		}

		public static bool WallIsPassable(short wall)
		{
			// Only the empty type 0, the centre-line walls 4 and 5, and billboard type 14 count as
			// passable.
			return wall == 0 || wall == 4 || wall == 5 || wall == 14;
		}

		/// <summary>
		/// Writes only texture3dTiles and the faces whose first node is on (x, z), up to the first
		/// null slot; transparency is re-read for the new texture.
		/// </summary>
		public static void ChangeTile(Map3D map, int x, int z, byte newTexture)
		{
			GameState.texture3dTiles[x, z] = newTexture;
			foreach (Face3D face in map.faces)
			{
				if (face == null) break;
				if (map.nodes[face.nodeIndexA].tileX == x && map.nodes[face.nodeIndexA].tileZ == z)
				{
					face.textureIndex   = newTexture;
					face.isTransparent  = Resource.wallTextures[face.textureIndex].isTransparent;
				}
			}
		}

		/// <summary>
		/// Also writes the wall type, but faces are only retextured, so a new type changes the
		/// geometry only after Calculate runs.
		/// </summary>
		public static void ChangeTile(Map3D map, int x, int z, short newTile, byte newTexture)
		{
			GameState.wall3dTiles[x, z]    = newTile;
			GameState.texture3dTiles[x, z] = newTexture;
			foreach (Face3D face in map.faces)
			{
				if (face == null) break;
				if (map.nodes[face.nodeIndexA].tileX == x && map.nodes[face.nodeIndexA].tileZ == z)
				{
					face.textureIndex   = newTexture;
					face.isTransparent  = Resource.wallTextures[face.textureIndex].isTransparent;
				}
			}
		}

		public static void PutPlayerOnWaypoint(int waypointIndex)
		{
			GameState.player3dX = InteriorMap.INTERIOR_WAYPOINTS[waypointIndex, 0];
			GameState.player3dZ = InteriorMap.INTERIOR_WAYPOINTS[waypointIndex, 1];
			GameState.player3dDirection = InteriorMap.INTERIOR_WAYPOINTS[waypointIndex, 2];
			UpdateCamera();
		}

		public static void UpdateCamera()
		{
			// The camera position is 8 times the player tile and the angle is 45 per direction
			// step, so tile 10 gives 80 and direction 3 gives 135.
			GameState.camera3dX  = 8d * GameState.player3dX;
			GameState.camera3dZ  = 8d * GameState.player3dZ;
			GameState.camera3dAngleY = GameState.player3dDirection * 45;
		}
	}
}
