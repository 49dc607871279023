/*
 * Builds a fresh 20 by 20 maze level in the shared GameState grids. A random digger carves
 * two-tile steps out of solid wall starting from the centre, while door and goal markers wait in a
 * scratch grid. Items and enemies are added through MiniGameUtil.AddEntity. CreateNewMap is the
 * one public method and runs its passes in a fixed order: reset, carve, prune doors, scatter
 * pickups until quotas are met, add tubes, merge markers, set floors and ceilings, paint texture
 * 51, rebuild geometry, and set the state to 1. The helpers all work through the static digger
 * position and counters, so they only make sense during that call.
 */
using System;

namespace Game.MazeBase
{
    internal class MazeBaseGenerationUtil
    {
        /// <summary>
        /// Set once by AttemptToPlaceGoal; the fill loop in CreateNewMap keeps scanning until it is
        /// true.
        /// </summary>
        private static bool goalPlaced;
        /// <summary>
        /// Holds markers (17 from AttemptToPlaceDoor, 16 from AttemptToPlaceGoal) apart from
        /// wall3dTiles until the merge pass, so carving and placement tests still see those squares
        /// as open 0.
        /// </summary>
        private static byte[,] temporaryTiles;

        private static int placedPoints;
        /// <summary>
        /// Counts the door markers that survive CleanDoor, not the ones first placed; it caps how
        /// many keys are placed.
        /// </summary>
        private static int placedDoors;
        private static int placedKeys;

        /// <summary>
        /// Digger position. It starts at (10,10), returns there on any blocked step, and moves two
        /// tiles at a time, so it stays on even coordinates from 2 to 18 except while
        /// AttemptToDigRoom shifts it by one.
        /// </summary>
        private static int diggerX;
        private static int diggerZ;

        private static readonly Random random;

        static MazeBaseGenerationUtil()
        {
            random = new Random();
        }

        public static void CreateNewMap()
        {
            // Per-map counters are reset here; placedDoors is recounted after carving instead.
            goalPlaced = false;
            placedPoints = 0;
            placedKeys = 0;

            MazeBaseGameState.keys = 0;

            // Fresh arrays on every call, so entities and tiles from the previous map are dropped;
            // entities3d has 128 slots.
            GameState.wall3dTiles = new short[20, 20];
            temporaryTiles = new byte[20, 20];

            GameState.floor3dTiles = new byte[20, 20];
            GameState.ceiling3dTiles = new byte[20, 20];

            GameState.entities3d = new Entity3D[128];
            GameState.entityCount3d = 0;

            MazeBaseGameState.vignetteTicks = 0;

            // The player always spawns on tile (10,10) facing direction 0, which is also where the
            // digger starts.
            GameState.player3dX = GameState.player3dZ = 10;
            GameState.player3dDirection = 0;
            InteriorUtil.UpdateCamera();

            for (int i = 0; i < 20; i++)
            {
                for (int k = 0; k < 20; k++)
                {
                    // The border value 21 differs from the interior 15, and the walk's equality
                    // test relies on that difference to stop the digger from opening the border.
                    if (i == 0 || i == 19 || k == 0 || k == 19)
                    {
                        GameState.wall3dTiles[i, k] = 21;
                    }
                    else
                    {
                        GameState.wall3dTiles[i, k] = 15;
                    }

                    temporaryTiles[i, k] = 0;
                    GameState.floor3dTiles[i, k] = 0;
                    GameState.ceiling3dTiles[i, k] = 0;
                }
            }

            // previousMove is updated even after a blocked step, so a reversal or a straight run
            // is judged against the last attempted direction.
            byte previousMove = 0;
            byte currentMove;

            diggerX = 10;
            diggerZ = 10;
            // Open the start tile before any step, so the spawn square is carved.
            Dig();

            for (int i = 0; i < 1000; i++)
            {
                // Each of the 1000 iterations picks one of four directions with equal odds.
                currentMove = (byte)random.Next(4);

                switch (currentMove)
                {
                    // up
                    case 0:
                    {
                        // A step is blocked when two tiles ahead would leave the grid, or when
                        // those two tiles differ. Example: at z=16 tiles 17 and 18 are both 15, so
                        // the digger moves to 18. Moving down from z=2, tile 1 is 15 but tile 0 is
                        // 21, so the digger resets to the centre and the room and door checks are
                        // skipped.
                        if (diggerZ >= 18 || GameState.wall3dTiles[diggerX, diggerZ + 1] != GameState.wall3dTiles[diggerX, diggerZ + 2])
                        {
                            diggerX = 10;
                            diggerZ = 10;

                            break;
                        }

                        diggerZ++;
                        Dig();
                        diggerZ++;
                        Dig();

                        // Coming straight back after a down step may open a room. Two steps the
                        // same way may place a door. The other three cases follow the same
                        // pattern.
                        if (previousMove == 2)
                        {
                            AttemptToDigRoom();
                        }

                        if (previousMove == 0)
                        {
                            AttemptToPlaceDoor(i);
                        }

                        break;  
                    }
                    
                    // right
                    case 1:
                    {
                        if (diggerX >= 18 || GameState.wall3dTiles[diggerX + 1, diggerZ] != GameState.wall3dTiles[diggerX + 2, diggerZ])
                        {
                            diggerX = 10;
                            diggerZ = 10;

                            break;
                        }

                        diggerX++;
                        Dig();
                        diggerX++;
                        Dig();

                        if (previousMove == 3)
                        {
                            AttemptToDigRoom();
                        }

                        if (previousMove == 1)
                        {
                            AttemptToPlaceDoor(i);
                        }

                        break;
                    }

                    // down
                    case 2:
                    {
                        if (diggerZ <= 1 || GameState.wall3dTiles[diggerX, diggerZ - 1] != GameState.wall3dTiles[diggerX, diggerZ - 2])
                        {
                            diggerX = 10;
                            diggerZ = 10;

                            break;
                        }

                        diggerZ--;
                        Dig();
                        diggerZ--;
                        Dig();

                        if (previousMove == 0)
                        {
                            AttemptToDigRoom();
                        }

                        if (previousMove == 2)
                        {
                            AttemptToPlaceDoor(i);
                        }

                        break;
                    }

                    // left
                    case 3:
                    {
                        if (diggerX <= 1 || GameState.wall3dTiles[diggerX - 1, diggerZ] != GameState.wall3dTiles[diggerX - 2, diggerZ])
                        {
                            diggerX = 10;
                            diggerZ = 10;

                            break;
                        }

                        diggerX--;
                        Dig();
                        diggerX--;
                        Dig();

                        if (previousMove == 1)
                        {
                            AttemptToDigRoom();
                        }

                        if (previousMove == 3)
                        {
                            AttemptToPlaceDoor(i);
                        }

                        break;
                    }
                }

                // Level 0 gets no baddies from the walk; AttemptToPlaceGoal places one beside the
                // goal instead.
                if (MazeBaseGameState.level > 0)
                {
                    AttemptToPlaceBaddies();
                }

                previousMove = currentMove;
            }

            placedDoors = 0;

            for (int i = 1; i < 19; i++)
            {
                for (int k = 1; k < 19; k++)
                {
                    // CleanDoor runs first, so only doors that still sit in a straight corridor
                    // are counted.
                    CleanDoor(i, k);

                    if (temporaryTiles[i, k] == 17)
                    {
                        placedDoors++;
                    }
                }
            }

            // in the case we spawned in a tiny closed area, the game breaks with too few goals and maybe points/keys, so this should fix that
            while (!goalPlaced || placedPoints < MazeBaseConstant.POINTS_PER_LEVEL[MazeBaseGameState.level] || placedKeys < placedDoors)
            {
                // Each pass scans every interior tile, and passes repeat until a goal exists, the
                // point quota is met and there is a key for every door. Warp cores and healths are
                // also tried on every pass, so extra passes add more of them. Any tile in the
                // player's row or column is skipped, not just the spawn tile.
                for (int i = 1; i < 19; i++)
                {
                    for (int k = 1; k < 19; k++)
                    {
                        if (i == GameState.player3dX || k == GameState.player3dZ)
                        {
                            continue;
                        }

                        AttemptToPlaceGoal(i, k);
                        AttemptToPlacePoint(i, k);
                        AttemptToPlaceKeys(i, k);
                        AttemptToPlaceWarpCores(i, k);
                        AttemptToPlaceHealths(i, k);
                    }
                }
            }

            // Runs before markers are merged, so door and goal squares still read as 0 in
            // wall3dTiles here.
            AttemptToPlaceJefferiesTubes();

            for (int i = 0; i < 20; i++)
            {
                for (int k = 0; k < 20; k++)
                {
                    // A marker is copied only onto a square that is still open; one under a warp
                    // core (20) is dropped.
                    if (GameState.wall3dTiles[i, k] == 0 && temporaryTiles[i, k] != 0)
                    {
                        GameState.wall3dTiles[i, k] = temporaryTiles[i, k];
                    }
                }
            }

            // The spawn tile is forced open whatever the earlier passes wrote there.
            GameState.wall3dTiles[10, 10] = 0;

            for (int i = 1; i < 19; i++)
            {
                for (int k = 1; k < 19; k++)
                {
                    // Around each goal tile (16), neighbours with value 19 or 21 turn back into
                    // 15. This includes border tiles when the goal sits on row or column 1 or 18.
                    if (GameState.wall3dTiles[i, k] != 16)
                    {
                        continue;
                    }

                    if (GameState.wall3dTiles[i - 1, k] == 19 || GameState.wall3dTiles[i - 1, k] == 21)
                    {
                        GameState.wall3dTiles[i - 1, k] = 15;
                    }

                    if (GameState.wall3dTiles[i + 1, k] == 19 || GameState.wall3dTiles[i + 1, k] == 21)
                    {
                        GameState.wall3dTiles[i + 1, k] = 15;
                    }

                    if (GameState.wall3dTiles[i, k - 1] == 19 || GameState.wall3dTiles[i, k - 1] == 21)
                    {
                        GameState.wall3dTiles[i, k - 1] = 15;
                    }

                    if (GameState.wall3dTiles[i, k + 1] == 19 || GameState.wall3dTiles[i, k + 1] == 21)
                    {
                        GameState.wall3dTiles[i, k + 1] = 15;
                    }
                }
            }

            for (int i = 0; i < 20; i++)
            {
                for (int k = 0; k < 20; k++)
                {
                    // Plain walls (15) and border walls (21) get no floor or ceiling.
                    if (GameState.wall3dTiles[i, k] == 15 || GameState.wall3dTiles[i, k] == 21)
                    {
                        continue;
                    }

                    // A ceiling that is already set marks a warp core or tube tile, which keeps
                    // floor 6. Otherwise level n gets floor n+1 for levels 0 to 4. Any other level
                    // leaves floor 0, and AddWallTile only builds faces toward floors above 0.
                    if (GameState.ceiling3dTiles[i, k] == 0)
                    {
                        switch (MazeBaseGameState.level)
                        {
                            case 0:
                            {
                                GameState.floor3dTiles[i, k] = 1;
                                break;
                            }
                            case 1:
                            {
                                GameState.floor3dTiles[i, k] = 2;
                                break;
                            }
                            case 2:
                            {
                                GameState.floor3dTiles[i, k] = 3;
                                break;
                            }
                            case 3:
                            {
                                GameState.floor3dTiles[i, k] = 4;
                                break;
                            }
                            case 4:
                            {
                                GameState.floor3dTiles[i, k] = 5;
                                break;
                            }
                        }
                    }

                    if (GameState.ceiling3dTiles[i, k] == 0)
                    {
                        // Every other open square gets ceiling 1 or 2 at random.
                        GameState.ceiling3dTiles[i, k] = random.Next(2) == 0 ? (byte)1 : (byte)2;
                    }
                }
            }

            for (int i = 0; i < 20; i++)
            {
                for (int k = 0; k < 20; k++)
                {
                    switch (GameState.wall3dTiles[i, k])
                    {
                        case 15:
                        case 19:
                        {
                            // Paints one pixel per tile into texture 51's bitmap, with the value
                            // chosen from the wall value. Row 25-i flips the x axis (i=0 goes to
                            // row 25, i=19 to row 6), and column k+6 spans columns 6 to 25.
                            Resource.wallTextures[51].bitmap[25 - i, k + 6] = 0;
                            break;
                        }
                        
                        case 16:
                        {
                            Resource.wallTextures[51].bitmap[25 - i, k + 6] = 1;
                            break;
                        }

                        case 17:
                        {
                            Resource.wallTextures[51].bitmap[25 - i, k + 6] = 4;
                            break;
                        }

                        case 20:
                        {
                            Resource.wallTextures[51].bitmap[25 - i, k + 6] = 5;
                            break;
                        }

                        default:
                        {
                            Resource.wallTextures[51].bitmap[25 - i, k + 6] = 15;
                            break;
                        }
                    }
                }
            }

            // Entities of type 0 are marked with 10 over their tile. The player pixel is written
            // last, so it wins any overlap.
            foreach (Entity3D entity in GameState.entities3d)
            {
                if (entity == null)
                {
                    continue;
                }

                if (entity.type == 0)
                {
                    Resource.wallTextures[51].bitmap[25 - entity.tileX, entity.tileZ + 6] = 10;
                }
            }

            Resource.wallTextures[51].bitmap[25 - GameState.player3dX, GameState.player3dZ + 6] = 6;
            // Geometry is rebuilt only after every tile array and entity is final, because
            // Calculate reads them all.
            MazeBaseGeometryUtil.Calculate(ref MazeBaseGameState.geometry);

            MazeBaseGameState.state = 1;
        }

        /// <summary>
        /// On a border tile nothing is dug and the digger jumps back to (10,10); the caller carries
        /// on from that position.
        /// </summary>
        private static void Dig()
        {
            if (diggerX == 0 || diggerX == 19 || diggerZ == 0 || diggerZ == 19)
            {
                diggerX = 10;
                diggerZ = 10;

                return;
            }

            GameState.wall3dTiles[diggerX, diggerZ] = 0;
        }

        /// <summary>
        /// With 1-in-10 odds, and only when at least one coordinate lies outside 5..15, this opens
        /// the eight squares around the digger into a 3x3 room. The digger is restored afterwards.
        /// Example: a digger at (16,4) opens x 15..17 by z 3..5.
        /// </summary>
        private static void AttemptToDigRoom()
        {
            if (random.Next(10) != 0)
            {
                return;
            }

            if (diggerX <= 15 && diggerX >= 5 && diggerZ <= 15 && diggerZ >= 5)
            {
                return;
            }
            
            // if we try to dig a room and are already at the edge of the map, try again elsewhere
            // also tries to prevent digging a room on top of the spawn point
            
            if (diggerX > 0)
            {
                diggerX--;
                Dig();

                if (diggerZ > 0)
                {
                    diggerZ--;
                    Dig();
                    diggerZ++;
                }

                if (diggerZ < 19)
                {
                    diggerZ++;
                    Dig();
                    diggerZ--;
                }

                diggerX++;
            }

            if (diggerX < 19)
            {
                diggerX++;
                Dig();

                if (diggerZ > 0)
                {
                    diggerZ--;
                    Dig();
                    diggerZ++;
                }

                if (diggerZ < 19)
                {
                    diggerZ++;
                    Dig();
                    diggerZ--;
                }

                diggerX--;
            }

            if (diggerZ > 0)
            {
                diggerZ--;
                Dig();
                diggerZ++;
            }

            if (diggerZ < 19)
            {
                diggerZ++;
                Dig();
                diggerZ--;
            }
        }

        /// <summary>
        /// With 1-in-100 odds per walk iteration, this adds a type 1 entity at the digger. It is
        /// never placed on row or column 10 or on a tile that already holds an entity.
        /// </summary>
        private static void AttemptToPlaceBaddies()
        {
            if (random.Next(100) != 0 || diggerX == 10 || diggerZ == 10)
            {
                return;
            }

            foreach (Entity3D entity in GameState.entities3d)
            {
                if (entity == null)
                {
                    continue;
                }

                if (entity.tileX == diggerX && entity.tileZ == diggerZ)
                {
                    return;
                }
            }

            MiniGameUtil.AddEntity(1, diggerX, diggerZ);
        }

        /// <summary>
        /// After iteration 500, with even odds, and only outside the central 5..15 box, this marks
        /// the digger tile as a door. The tile must be a corridor: 15 walls on both sides along one
        /// axis and open squares on both sides along the other.
        /// </summary>
        private static void AttemptToPlaceDoor(int iterations)
        {
            // do not spawn too close to player, too soon
            if (iterations <= 500 || random.Next(2) != 0)
            {
                return;
            }

            if (diggerX <= 15 && diggerX >= 5 && diggerZ <= 15 && diggerZ >= 5)
            {
                return;
            }
            
            if (GameState.wall3dTiles[diggerX - 1, diggerZ] == 15 && GameState.wall3dTiles[diggerX + 1, diggerZ] == 15 &&
                GameState.wall3dTiles[diggerX, diggerZ - 1] == 0 && GameState.wall3dTiles[diggerX, diggerZ + 1] == 0 ||
                GameState.wall3dTiles[diggerX, diggerZ - 1] == 15 && GameState.wall3dTiles[diggerX, diggerZ + 1] == 15 &&
                GameState.wall3dTiles[diggerX - 1, diggerZ] == 0 && GameState.wall3dTiles[diggerX + 1, diggerZ] == 0)
            {
                temporaryTiles[diggerX, diggerZ] = 17;
            }
        }

        /// <summary>
        /// Re-tests the same corridor shape once carving is done. The marker is cleared only when
        /// both orientations fail, for example when a later room opened one of its side walls.
        /// </summary>
        private static void CleanDoor(int i, int k)
        {
            if (temporaryTiles[i, k] != 17)
            {
                return;
            }

            if (GameState.wall3dTiles[i - 1, k] != 15 || GameState.wall3dTiles[i + 1, k] != 15 ||
                GameState.wall3dTiles[i, k - 1] != 0 || GameState.wall3dTiles[i, k + 1] != 0)
            {
                if (GameState.wall3dTiles[i, k - 1] != 15 || GameState.wall3dTiles[i, k + 1] != 15 ||
                    GameState.wall3dTiles[i - 1, k] != 0 || GameState.wall3dTiles[i + 1, k] != 0)
                {
                    temporaryTiles[i, k] = 0;
                }
            }
        }

        /// <summary>
        /// Needs an open, unmarked square and a 1-in-10 roll, and stops once POINTS_PER_LEVEL for
        /// the current level is reached.
        /// </summary>
        private static void AttemptToPlacePoint(int i, int k)
        {
            if (GameState.wall3dTiles[i, k] != 0 || temporaryTiles[i, k] != 0)
            {
                return;
            }

            if (random.Next(10) != 0)
            {
                return;
            }
            
            if (placedPoints >= MazeBaseConstant.POINTS_PER_LEVEL[MazeBaseGameState.level])
            {
                return;
            }

            MiniGameUtil.AddEntity(0, i, k);
            placedPoints++;
        }

        /// <summary>
        /// Keys go only on open squares with both coordinates in 6..14, never on row or column 10,
        /// with 1-in-3 odds. They are capped at placedDoors; with 3 surviving doors, the fill loop
        /// runs until exactly 3 keys exist.
        /// </summary>
        private static void AttemptToPlaceKeys(int i, int k)
        {
            if (GameState.wall3dTiles[i, k] != 0 || temporaryTiles[i, k] != 0)
            {
                return;
            }

            if (i >= 15 || i <= 5 || k >= 15 || k <= 5)
            {
                return;
            }

            if (i == 10 || k == 10 || random.Next(3) != 0)
            {
                return;
            }
            
            if (placedKeys >= placedDoors)
            {
                return;
            }

            MiniGameUtil.AddEntity(2, i, k);
            placedKeys++;
        }

        /// <summary>
        /// With 1-in-20 odds per open square per pass and no cap, so each extra fill pass can add
        /// more healths.
        /// </summary>
        private static void AttemptToPlaceHealths(int i, int k)
        {
            if (GameState.wall3dTiles[i, k] != 0 || temporaryTiles[i, k] != 0)
            {
                return;
            }

            if (random.Next(20) != 0)
            {
                return;
            }

            MiniGameUtil.AddEntity(3, i, k);
        }

        /// <summary>
        /// Needs a 50% roll and a fully open 3x3 block around the tile with no entity on it.
        /// Because the tile becomes 20 in wall3dTiles at once, later tiles next to it fail the 3x3
        /// test, and point, key and goal placement skip it too.
        /// </summary>
        private static void AttemptToPlaceWarpCores(int i, int k)
        {
            if (i <= 0 || i >= 19 || k <= 0 || k >= 19)
            {
                return;
            }
            
            if (random.Next(2) != 0)
            {
                return;
            }

            if (GameState.wall3dTiles[i - 1, k - 1] != 0 || GameState.wall3dTiles[i, k - 1] != 0 || GameState.wall3dTiles[i + 1, k - 1] != 0 ||
                GameState.wall3dTiles[i - 1, k] != 0 || GameState.wall3dTiles[i, k] != 0 || GameState.wall3dTiles[i + 1, k] != 0 ||
                GameState.wall3dTiles[i - 1, k + 1] != 0 || GameState.wall3dTiles[i, k + 1] != 0 || GameState.wall3dTiles[i + 1, k + 1] != 0)
            {
                return;
            }

            foreach (Entity3D entity in GameState.entities3d)
            {
                if (entity == null)
                {
                    continue;
                }

                if (entity.tileX == i && entity.tileZ == k)
                {
                    return;
                }
            }

            GameState.wall3dTiles[i, k] = 20;
            GameState.floor3dTiles[i, k] = 6;
            GameState.ceiling3dTiles[i, k] = 3;
        }

        /// <summary>
        /// Scans plain interior walls (15) and, with 1-in-10 odds each, turns suitable ones into
        /// value 19 with floor 6 and ceiling 1. The neighbour flags are computed before the roll,
        /// so they are simply discarded when it fails.
        /// </summary>
        private static void AttemptToPlaceJefferiesTubes()
        {
            for (int i = 1; i < 19; i++)
            {
                for (int k = 1; k < 19; k++)
                {
                    if (GameState.wall3dTiles[i, k] != 15)
                    {
                        continue;
                    }

                    bool normalNorth = GameState.wall3dTiles[i - 1, k] == 15;
                    bool normalSouth = GameState.wall3dTiles[i + 1, k] == 15;
                    bool normalWest = GameState.wall3dTiles[i, k - 1] == 15;
                    bool normalEast = GameState.wall3dTiles[i, k + 1] == 15;

                    bool passableNorth = MiniGameUtil.WallIsPassable(GameState.wall3dTiles[i - 1, k]);
                    bool passableSouth = MiniGameUtil.WallIsPassable(GameState.wall3dTiles[i + 1, k]);
                    bool passableWest = MiniGameUtil.WallIsPassable(GameState.wall3dTiles[i, k - 1]);
                    bool passableEast = MiniGameUtil.WallIsPassable(GameState.wall3dTiles[i, k + 1]);

                    bool doorNorth = MiniGameUtil.WallIsDoor(GameState.wall3dTiles[i - 1, k]);
                    bool doorSouth = MiniGameUtil.WallIsDoor(GameState.wall3dTiles[i + 1, k]);
                    bool doorWest = MiniGameUtil.WallIsDoor(GameState.wall3dTiles[i, k - 1]);
                    bool doorEast = MiniGameUtil.WallIsDoor(GameState.wall3dTiles[i, k + 1]);

                    if (random.Next(10) != 0)
                    {
                        continue;
                    }

                    // The tile must sit in a straight run of 15s on one axis. Across the other
                    // axis, either both sides are passable and not doors, or one side is
                    // impassable and the other is passable and not a door, as MiniGameUtil
                    // reports.
                    if ((normalNorth && normalSouth && (passableWest && !doorWest && passableEast && !doorEast || !passableWest && passableEast && !doorEast || !passableEast && passableWest && !doorWest)) ||
                        (normalWest && normalEast && (passableNorth && !doorNorth && passableSouth && !doorSouth || !passableNorth && passableSouth && !doorSouth || !passableSouth && passableNorth && !doorNorth)))
                    {
                        GameState.wall3dTiles[i, k] = 19;
                        GameState.floor3dTiles[i, k] = 6;
                        GameState.ceiling3dTiles[i, k] = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Places the single goal with 1-in-5 odds on an open, unmarked square outside the central
        /// 5..15 box. The square must be a dead end, with three of its four neighbours equal to 15.
        /// Example: if (3,8), (5,8) and (4,9) are 15, then (4,8) qualifies.
        /// </summary>
        private static void AttemptToPlaceGoal(int i, int k)
        {
            if (goalPlaced)
            {
                return;
            }

            if (random.Next(5) != 0)
            {
                return;
            }

            if (GameState.wall3dTiles[i, k] != 0 || temporaryTiles[i, k] != 0)
            {
                return;
            }

            if (i <= 15 && i >= 5 && k <= 15 && k >= 5)
            {
                return;
            }
            
            if ((GameState.wall3dTiles[i - 1, k] != 15 || GameState.wall3dTiles[i + 1, k] != 15 || GameState.wall3dTiles[i, k + 1] != 15) &&
                (GameState.wall3dTiles[i - 1, k] != 15 || GameState.wall3dTiles[i + 1, k] != 15 || GameState.wall3dTiles[i, k - 1] != 15) &&
                (GameState.wall3dTiles[i, k - 1] != 15 || GameState.wall3dTiles[i, k + 1] != 15 || GameState.wall3dTiles[i + 1, k] != 15) &&
                (GameState.wall3dTiles[i, k - 1] != 15 || GameState.wall3dTiles[i, k + 1] != 15 || GameState.wall3dTiles[i - 1, k] != 15))
            {
                return;
            }

            temporaryTiles[i, k] = 16;
            goalPlaced = true;

            if (MazeBaseGameState.level != 0)
            {
                return;
            }

            // On level 0 a type 1 entity goes on the open side opposite a wall. The z axis is
            // checked before the x axis, and nothing is added when neither axis has exactly one
            // 15.
            if (GameState.wall3dTiles[i, k - 1] == 15 && GameState.wall3dTiles[i, k + 1] != 15)
            {
                MiniGameUtil.AddEntity(1, i, k + 1);
            }
            else if (GameState.wall3dTiles[i, k - 1] != 15 && GameState.wall3dTiles[i, k + 1] == 15)
            {
                MiniGameUtil.AddEntity(1, i, k - 1);
            }
            else if (GameState.wall3dTiles[i - 1, k] == 15 && GameState.wall3dTiles[i + 1, k] != 15)
            {
                MiniGameUtil.AddEntity(1, i + 1, k);
            }
            else if (GameState.wall3dTiles[i - 1, k] != 15 && GameState.wall3dTiles[i + 1, k] == 15)
            {
                MiniGameUtil.AddEntity(1, i - 1, k);
            }
        }
    }
}
