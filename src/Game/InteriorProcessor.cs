/*
 * Runs the interior view once per call: Process rebuilds the 3D interior when needed and then
 * hands control to one sub-processor chosen by GameState.room. Rooms with no sub-processor get the
 * station menu or the ship menu, depending on whether the current entity can be docked at.
 * Movement has two sources, manual keys and menu-driven path-finding, and both change only the
 * player's tile position. Timers then ease the camera toward 8 units per tile and toward 45
 * degrees per direction step, and when the camera settles the waypoint, tile and avatar checks
 * run, which can change room or start a conversation. Shared state lives mostly in the static
 * GameState, where seekingWaypoint (the destination) and moveToWaypoint (the next hop) use -1 for
 * none.
 */
using System;

using Game.MazeBase;
using Game.Spacejack;
using Game.RockBlaster;

namespace Game {
    class InteriorProcessor {
        /// <summary>
        /// Set when a move key triggers a step attempt and cleared each time the camera reaches the
        /// player's tile; new key moves are only taken while it is false.
        /// </summary>
        private bool playerMoving;
        /// <summary>
        /// Set by the movement timer when it nudged the camera on its last tick; path-finding keeps
        /// its current hop while this is true.
        /// </summary>
        private bool cameraMoving;
        /// <summary>
        /// Facing at the end of the previous controls pass; a difference means the player turned,
        /// which triggers the airlock check.
        /// </summary>
        private byte lastPlayerDirection;
        /// <summary>
        /// Tile position before the current key move, compared afterwards to tell whether a step
        /// happened.
        /// </summary>
        private int lastPlayerX;
        private int lastPlayerZ;
        /// <summary>
        /// Camera position and angle at the last detection pass; detection runs again only when the
        /// camera comes to rest somewhere different.
        /// </summary>
        private int lastCamera3dX;
        private int lastCamera3dZ;
        private int lastCameraAngleY;

        // Timers
        private long lastMoveTime;
        /// <summary>
        /// Each timer field holds the millisecond time its timer last ran; the intervals are 50 ms
        /// for camera movement, 2 ms for turning and 100 ms for the system tick.
        /// </summary>
        private long lastTurnTime;
        private long lastSystemEntityAngleTime;
        /// <summary>
        /// False until the first SetUpInterior call, so each processor instance builds the 3D
        /// interior at least once.
        /// </summary>
        private bool interiorBuilt;

        /// <summary>
        /// Shared source for avatar frames, conversation choices and the nonsense-text roll.
        /// </summary>
        private Random random;

        /// <summary>
        /// One sub-processor per room type; Process calls at most one of them per call, chosen by
        /// GameState.room.
        /// </summary>
        private BridgeProcessor bridgeProcessor;
        private CargoBayProcessor cargoBayProcessor;
        private EngineeringProcessor engineeringProcessor;
        private ReadyroomProcessor readyroomProcessor;
        private QuartersProcessor quartersProcessor;
        private ShopProcessor shopProcessor;
        private DatabaseProcessor databaseProcessor;
        private BarProcessor barProcessor;
        private BankProcessor bankProcessor;
        private AdministrationProcessor administrationProcessor;
        private RockBlasterProcessor rockBlasterProcessor;
        private MazeBaseProcessor mazeBaseProcessor;
        private SpacejackProcessor spacejackProcessor;

        private Input input;
        private Beeper beeper;

        /// <summary>
        /// Every sub-processor receives the same input and beeper, so key state and sounds are
        /// shared across all rooms.
        /// </summary>
        public InteriorProcessor(Input input, Beeper beeper) {
            this.input = input;
            this.beeper = beeper;

            random = new Random();

            bridgeProcessor = new BridgeProcessor(input, beeper);
            cargoBayProcessor = new CargoBayProcessor(input, beeper);
            engineeringProcessor = new EngineeringProcessor(input, beeper);
            readyroomProcessor = new ReadyroomProcessor(input, beeper);
            quartersProcessor = new QuartersProcessor(input, beeper);
            shopProcessor = new ShopProcessor(input, beeper);
            databaseProcessor = new DatabaseProcessor(input, beeper);
            barProcessor = new BarProcessor(input, beeper);
            bankProcessor = new BankProcessor(input, beeper);
            administrationProcessor = new AdministrationProcessor(input, beeper);
            rockBlasterProcessor = new RockBlasterProcessor(input, beeper);
            mazeBaseProcessor = new MazeBaseProcessor(input, beeper);
            spacejackProcessor = new SpacejackProcessor(input, beeper);
        }

        public void Process() {
            // The time is read once so every timer in this call compares against the same instant.
            long currentMillis = ProgramUtil.GetMillis();

            // Get the system
            System system = PlayerUtil.GetCurrentSystem();
            Entity entity = PlayerUtil.GetCurrentEntity(system);

            // Room 11 has its own view and skips interior setup; leaving it rebuilds the interior
            // explicitly below.
            if(GameState.room != 11) {
                SetUpInterior(entity);
            }

            // While a conversation is set, only HandleConversation runs, except in room 1, whose
            // processor keeps running with a conversation open.
            if(GameState.conversation == null || GameState.room == 1) {

                // Process controls for the room
                if(GameState.room != 11) {
                    // Movement and timers run before the room switch, so a room change made by
                    // waypoint detection in this same call is picked up by the lastRoom check and
                    // the switch below.
                    ProcessMovement(entity);
                    ProcessTimers(currentMillis, system);
                }

                // Sdars.Reset runs once per room change, not every call.
                if(GameState.room != GameState.lastRoom) {
                    Sdars.Reset();
                    GameState.lastRoom = GameState.room;
                }

                switch (GameState.room) {
                    case 0:
                        databaseProcessor.Process(system, entity);
                        break;

                    case 1:
                        barProcessor.Process(system, entity);
                        break;

                    case 10:
                        bankProcessor.Process();
                        break;

                    // Rooms 7, 9 and 11 share an exit rule: L or Escape sets menuChoice to 0 and
                    // returns to room 1; only room 7 also resets its game.
                    case 7:
                        rockBlasterProcessor.Process();

                        if(input.lKey || input.escapeKey) {
                            GameState.menuChoice = 0;
                            GameState.room = 1;
                            rockBlasterProcessor.ResetGame();
                        }
                        break;

                    case 11:
                        mazeBaseProcessor.Process();

                        if(input.lKey || input.escapeKey) {
                            // Setup was skipped while in room 11, so the interior and station are
                            // rebuilt before returning to room 1. Waypoint 28 is the one
                            // DetectWaypoint maps to the bar, which keeps position and room
                            // consistent.
                            InteriorUtil.SetUp3DInterior();
                            InteriorUtil.InitialiseStation();

                            GameState.menuChoice = 0;
                            GameState.room = 1;
                            InteriorUtil.PutPlayerOnWaypoint(28);
                        }
                        break;

                    case 9:
                        spacejackProcessor.Process();

                        if(input.lKey || input.escapeKey) {
                            GameState.menuChoice = 0;
                            GameState.room = 1;
                        }
                        break;

                    case 12:
                        administrationProcessor.Process();
                        break;

                    case 13:
                        bridgeProcessor.Process();
                        break;

                    case 14:
                        cargoBayProcessor.Process();
                        break;

                    case 15:
                        engineeringProcessor.Process();
                        break;

                    case 16:
                        quartersProcessor.Process();
                        break;

                    // Four room numbers share one shop processor, which receives the entity so it
                    // can tell the shops apart.
                    case 3:
                    case 4:
                    case 6:
                    case 8:
                        shopProcessor.Process(entity);
                        break;

                    case 17:
                        readyroomProcessor.Process();
                        break;

                    // Any other room number, the deckplate room included, shows the station menu
                    // when the entity can be docked at and the ship menu otherwise.
                    default:
                        if(EntityUtil.CanDockAt(entity)) {
                            HandleSpaceStationInterior();
                        }
                        else {
                            HandleShipInterior();
                        }
                        break;
                }
            }
            else {
                HandleConversation();
            }
        }

        /*
         * The interior is built on first entry (new or loaded game, the ship entered from outside),
         * and the airlock tells whether the station's side is set up: it follows docking
         */
        private void SetUpInterior(Entity entity) {
            // A null spaceStationMap also forces a rebuild, so a freshly loaded state is always
            // built before use.
            if(GameState.spaceStationMap == null || !interiorBuilt) {
                InteriorUtil.SetUp3DInterior();
                interiorBuilt = true;

                // The camera stands where it was saved: no waypoint is reached until it moves or turns
                lastCamera3dX = (int)GameState.camera3dX;
                lastCamera3dZ = (int)GameState.camera3dZ;
                lastCameraAngleY = (int)GameState.camera3dAngleY;

                // If the saved tile is not passable, the player is moved to the waypoint that
                // DetectWaypoint ties to the current room: room 13 gives waypoint 0, room 14 gives
                // 10, room 15 gives 19, and any other room gives 22.
                if(!InteriorUtil.TileIsPassable(GameState.player3dX, GameState.player3dZ)) {
                    InteriorUtil.PutPlayerOnWaypoint(GameState.room == 13 ? 0 : GameState.room == 14 ? 10 : GameState.room == 15 ? 19 : 22);
                }
            }

            bool docked = EntityUtil.CanDockAt(entity);
            // Tile [29, 32] holding 4 marks the station side as built, and re-initialisation runs
            // only when that marker disagrees with the docking state. For the check to settle
            // instead of repeating every call, InitialiseStation must leave 4 there and
            // InitialiseShip must not.
            if(docked != (GameState.wall3dTiles[29, 32] == 4)) {
                if(docked)
                    InteriorUtil.InitialiseStation();
                else
                    InteriorUtil.InitialiseShip();
            }
        }

        private void HandleSpaceStationInterior() {
            // Menu input is ignored while the player is typing or keys are locked.
            if(!ProgramState.typing && !ProgramState.keyLock) {
                System system = PlayerUtil.GetCurrentSystem();
                Entity entity = PlayerUtil.GetCurrentEntity(system);
                bool isPiratePort = EntityUtil.IsPiratePort(system, entity);

                // Set availability indicators
                Sdars.availableActions[Sdars.ACTION_ADDONS_SHOP] = (GameState.inSystem + GameState.inEntity) % 2 == 0;
                Sdars.availableActions[Sdars.ACTION_PARTS_SHOP] = (GameState.inSystem + GameState.inEntity) % 2 == 1;
                // With the destruction system on, the Back action is not offered.
                Sdars.availableActions[Sdars.ACTION_BACK] = !GameState.destructionSystemOn;
                // A pirate port offers the pirate shop in place of administration.
                Sdars.availableActions[Sdars.ACTION_PIRATE_SHOP] = isPiratePort;
                Sdars.availableActions[Sdars.ACTION_ADMINISTRATION] = !isPiratePort;

                // Each action names a destination waypoint. SeekWaypoint starts path-finding
                // toward it, or jumps straight there if it is already the destination.
                switch(Sdars.GetAction(Sdars.INTERIOR_STATION_MENU)) {
                    case Sdars.ACTION_BRIDGE:
                        SeekWaypoint(0);
                        break;

                    case Sdars.ACTION_READYROOM:
                        SeekWaypoint(4);
                        break;

                    case Sdars.ACTION_JOHN:
                        SeekWaypoint(8);
                        break;

                    case Sdars.ACTION_CARGO_BAY:
                        SeekWaypoint(10);
                        break;

                    case Sdars.ACTION_ENGINEERING:
                        SeekWaypoint(19);
                        break;

                    case Sdars.ACTION_QUARTERS:
                        SeekWaypoint(15);
                        break;

                    case Sdars.ACTION_DATABASE:
                        // The database has two terminals, 13 and 40, both leading to
                        // EnterDatabase; the one on the player's side of x = 32 is chosen.
                        if(GameState.player3dX < 32)
                            SeekWaypoint(13);
                        else
                            SeekWaypoint(40);
                        break;

                    case Sdars.ACTION_BAR_SHOP:
                        SeekWaypoint(28);
                        break;

                    case Sdars.ACTION_PARTS_SHOP:
                    // Both shop actions lead to waypoint 26; which shop opens is decided by the
                    // parity test when the player arrives.
                    case Sdars.ACTION_ADDONS_SHOP:
                        SeekWaypoint(26);
                        break;

                    case Sdars.ACTION_SCRAP_SHOP:
                        SeekWaypoint(35);
                        break;

                    case Sdars.ACTION_BANK:
                        SeekWaypoint(33);
                        break;

                    case Sdars.ACTION_ADMINISTRATION:
                        SeekWaypoint(39);
                        break;

                    case Sdars.ACTION_PIRATE_SHOP:
                        SeekWaypoint(37);
                        break;

                    case Sdars.ACTION_BACK:
                        NavigateToExit(entity, isPiratePort);
                        break;
                }

                // With the destruction system off, L or Escape does nothing in this menu; leaving
                // goes through the Back action.
                if(input.lKey || input.escapeKey) {
                    if(GameState.destructionSystemOn) {
                        ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn"));
                    }
                }
            }
        }

        /// <summary>
        /// The ship menu has fewer destinations than the station menu, uses only database waypoint
        /// 13, and Back leaves at once without the fine or distance checks in NavigateToExit.
        /// </summary>
        private void HandleShipInterior() {
            if(!ProgramState.typing && !ProgramState.keyLock) {
                Sdars.availableActions[Sdars.ACTION_BACK] = !GameState.destructionSystemOn;

                switch(Sdars.GetAction(Sdars.INTERIOR_SHIP_MENU)) {
                    case Sdars.ACTION_BRIDGE:
                        SeekWaypoint(0);
                        break;

                    case Sdars.ACTION_READYROOM:
                        SeekWaypoint(4);
                        break;

                    case Sdars.ACTION_JOHN:
                        SeekWaypoint(8);
                        break;

                    case Sdars.ACTION_CARGO_BAY:
                        SeekWaypoint(10);
                        break;

                    case Sdars.ACTION_ENGINEERING:
                        SeekWaypoint(19);
                        break;

                    case Sdars.ACTION_QUARTERS:
                        SeekWaypoint(15);
                        break;

                    case Sdars.ACTION_DATABASE:
                        SeekWaypoint(13);
                        break;

                    case Sdars.ACTION_BACK:
                        Leave();
                        break;
                }

                if(input.lKey || input.escapeKey) {
                    if(GameState.destructionSystemOn) {
                        ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn"));
                    }
                }
            }
        }

        /// <summary>
        /// The first request for a waypoint sets it as the destination for ProcessPathFinding; a
        /// second request for the same destination, made before arrival, teleports there.
        /// </summary>
        private void SeekWaypoint(short waypointIndex) {
            if(GameState.seekingWaypoint == waypointIndex) {
                /*
                 * Already seeking this waypoint: jump straight to it.
                 */
                GameState.moveToWaypoint = -1;
                GameState.seekingWaypoint = -1;

                InteriorUtil.PutPlayerOnWaypoint(waypointIndex);
                DetectWaypoint();
            }
            else
                GameState.seekingWaypoint = waypointIndex;
        }

        private void ProcessMovement(Entity entity) {
            //when a key is pressed, clear any look at stuff
            if(input.GetAnyKey()) {
                // Any key clears the looked-at tile to -1,-1 until DetectTile sets it again after
                // the camera settles.
                GameState.player3dLookingAtX = GameState.player3dLookingAtZ = -1;
            }

            if(!ProgramState.typing) {
                // A manual move key cancels any menu-driven path; turning keys cancel it in
                // ProcessMovementControls.
                if(input.upKey || input.wKey || input.downKey || input.sKey || input.aKey || input.dKey) {
                    GameState.moveToWaypoint = -1;
                    GameState.seekingWaypoint = -1;
                }
            }

            // Controls and path-finding run only once the camera has reached the player's tile (8
            // camera units per tile, so tile 30 means camera 240). This limits the player to one
            // tile step per camera arrival.
            if(MathsUtil.IsSimilar(GameState.camera3dX, 8d*GameState.player3dX) && MathsUtil.IsSimilar(GameState.camera3dZ, 8d*GameState.player3dZ)) {
                playerMoving = false;

                // Manual controls also require the deckplate room and a finished turn, so keys are
                // ignored while the camera is still rotating. Path-finding below runs in any room
                // once the camera has settled.
                if(GameState.room == Constant.DECKPLATE_ROOM && GameState.camera3dAngleY == MathsUtil.WrapValue(GameState.player3dDirection * 45)) {
                    ProcessMovementControls(entity);
                }

                ProcessPathFinding();
            }

            // GameState.magic is set at waypoint 8 in a pirate port. Reaching x 46 or beyond puts
            // the two tiles changed there back to other values and clears the flag, so this runs
            // once per setting.
            if(GameState.magic && GameState.player3dX >= 46) {
                /*
                 * Close corridor
                 */
                InteriorUtil.ChangeTile(GameState.spaceStationMap, 48, 32, 0, 73);
                InteriorUtil.ChangeTile(GameState.spaceStationMap, 21, 41, 16);
                GameState.magic = false;
            }
        }

        private void ProcessMovementControls(Entity entity) {
            if(!ProgramState.typing) {
                if(!playerMoving) {
                    // The position is recorded before any step so AttemptToMoveInDirection can
                    // tell whether the player actually moved.
                    if(lastPlayerX != GameState.player3dX || lastPlayerZ != GameState.player3dZ) {
                        lastPlayerX = GameState.player3dX;
                        lastPlayerZ = GameState.player3dZ;
                    }

                    // Only one move key is honoured per pass, in this order. Directions are
                    // eighths of a turn, with 0 facing +Z, 2 facing +X, 4 facing -Z and 6 facing
                    // -X, so back adds 4, strafe left adds 6 and strafe right adds 2. For example,
                    // facing 0 and pressing s gives direction 4, a step toward -Z.
                    if(input.upKey || input.wKey) {
                        AttemptToMoveInDirection(entity, GameState.player3dDirection);
                    }
                    else if(input.downKey || input.sKey) {
                        AttemptToMoveInDirection(entity, MathsUtil.WrapDirection(GameState.player3dDirection + 4));
                    }
                    else if(input.aKey) {
                        AttemptToMoveInDirection(entity, MathsUtil.WrapDirection(GameState.player3dDirection + 6));
                    }
                    else if(input.dKey) {
                        AttemptToMoveInDirection(entity, MathsUtil.WrapDirection(GameState.player3dDirection + 2));
                    }
                }

                // Turning is allowed even while a step is pending. Left counts down through the
                // eight directions and wraps from 0 to 7.
                if(input.leftKey) {
                    GameState.moveToWaypoint = -1;
                    GameState.seekingWaypoint = -1;

                    if(GameState.player3dDirection > 0) {
                        GameState.player3dDirection--;
                    }
                    else {
                        GameState.player3dDirection = 7;
                    }
                }

                if(input.rightKey) {
                    GameState.moveToWaypoint = -1;
                    GameState.seekingWaypoint = -1;

                    if(GameState.player3dDirection < 7) {
                        GameState.player3dDirection++;
                    }
                    else {
                        GameState.player3dDirection = 0;
                    }
                }

                // Turning onto the airlock facing triggers the airlock check as well, not only
                // stepping onto its tile.
                if(lastPlayerDirection != GameState.player3dDirection) {
                    DetectAirlock(entity);
                }

                lastPlayerDirection = GameState.player3dDirection;
            }
        }

        private void AttemptToMoveInDirection(Entity entity, byte direction) {
            // The flag is set and the path cancelled even if the target tile is blocked and no
            // step happens.
            playerMoving = true;
            GameState.moveToWaypoint = -1;
            GameState.seekingWaypoint = -1;

            switch (direction) {
                case 0:
                    if(InteriorUtil.TileIsPassable(GameState.player3dX, GameState.player3dZ + 1)) {
                        GameState.player3dZ++;
                    }
                    break;

                case 1:
                    // A diagonal step needs both orthogonal neighbours to be passable or diagonal,
                    // and the target tile itself to be passable, so the player cannot cut through
                    // a wall corner. For example, from (10,10) facing 1, tiles (10,11) and (11,10)
                    // are checked before moving to (11,11).
                    if(InteriorUtil.TileIsPassable(GameState.player3dX, GameState.player3dZ + 1) || InteriorUtil.TileIsDiagonal(GameState.player3dX, GameState.player3dZ + 1)) {
                        if(InteriorUtil.TileIsPassable(GameState.player3dX + 1, GameState.player3dZ) || InteriorUtil.TileIsDiagonal(GameState.player3dX + 1, GameState.player3dZ)) {
                            if(InteriorUtil.TileIsPassable(GameState.player3dX + 1, GameState.player3dZ + 1)) {
                                GameState.player3dX++;
                                GameState.player3dZ++;
                            }
                        }
                    }
                    break;

                case 2:
                    if(InteriorUtil.TileIsPassable(GameState.player3dX + 1, GameState.player3dZ)) {
                        GameState.player3dX++;
                    }
                    break;

                case 3:
                    if(InteriorUtil.TileIsPassable(GameState.player3dX, GameState.player3dZ - 1) || InteriorUtil.TileIsDiagonal(GameState.player3dX, GameState.player3dZ - 1)) {
                        if(InteriorUtil.TileIsPassable(GameState.player3dX + 1, GameState.player3dZ) || InteriorUtil.TileIsDiagonal(GameState.player3dX + 1, GameState.player3dZ)) {
                            if(InteriorUtil.TileIsPassable(GameState.player3dX + 1, GameState.player3dZ - 1)) {
                                GameState.player3dX++;
                                GameState.player3dZ--;
                            }
                        }
                    }
                    break;

                case 4:
                    if(InteriorUtil.TileIsPassable(GameState.player3dX, GameState.player3dZ - 1)) {
                        GameState.player3dZ--;
                    }
                    break;

                case 5:
                    if(InteriorUtil.TileIsPassable(GameState.player3dX, GameState.player3dZ - 1) || InteriorUtil.TileIsDiagonal(GameState.player3dX, GameState.player3dZ - 1)) {
                        if(InteriorUtil.TileIsPassable(GameState.player3dX - 1, GameState.player3dZ) || InteriorUtil.TileIsDiagonal(GameState.player3dX - 1, GameState.player3dZ)) {
                            if(InteriorUtil.TileIsPassable(GameState.player3dX - 1, GameState.player3dZ - 1)) {
                                GameState.player3dX--;
                                GameState.player3dZ--;
                            }
                        }
                    }
                    break;

                case 6:
                    if(InteriorUtil.TileIsPassable(GameState.player3dX - 1, GameState.player3dZ)) {
                        GameState.player3dX--;
                    }
                    break;

                case 7:
                    if(InteriorUtil.TileIsPassable(GameState.player3dX, GameState.player3dZ + 1) || InteriorUtil.TileIsDiagonal(GameState.player3dX, GameState.player3dZ + 1)) {
                        if(InteriorUtil.TileIsPassable(GameState.player3dX - 1, GameState.player3dZ) || InteriorUtil.TileIsDiagonal(GameState.player3dX - 1, GameState.player3dZ)) {
                            if(InteriorUtil.TileIsPassable(GameState.player3dX - 1, GameState.player3dZ + 1)) {
                                GameState.player3dX--;
                                GameState.player3dZ++;
                            }
                        }
                    }
                    break;
            }

            // The airlock and DetectMagic checks run only after a real manual step; path-finding
            // steps skip them.
            if(lastPlayerX != GameState.player3dX || lastPlayerZ != GameState.player3dZ) {
                DetectAirlock(entity);
                DetectMagic();
            }
        }

        /*
         * Checks for waypoint on current tile
         */
        private void DetectWaypoint() {
            System system = PlayerUtil.GetCurrentSystem();
            Entity entity = PlayerUtil.GetCurrentEntity(system);
            bool isPiratePort = EntityUtil.IsPiratePort(system, entity);

            //detect waypoints
            for(short w=0; w<InteriorMap.INTERIOR_WAYPOINTS.GetLength(0); w++) {
                // While a destination is set, only that waypoint can trigger; otherwise any
                // waypoint can.
                if(GameState.seekingWaypoint == -1 || w == GameState.seekingWaypoint) {
                    // A waypoint matches only when tile x, tile z and facing direction (column 2)
                    // all agree, so standing on a waypoint while facing another way does nothing.
                    if(InteriorMap.INTERIOR_WAYPOINTS[w, 0] == GameState.player3dX && InteriorMap.INTERIOR_WAYPOINTS[w, 1] == GameState.player3dZ && InteriorMap.INTERIOR_WAYPOINTS[w, 2] == GameState.player3dDirection) {
                        switch(w) {
                            // Room entries guard against re-entry, so staying on a waypoint does
                            // not repeat the beep or reset the room. Waypoint indices with no case
                            // do nothing.
                            case 0:
                                if(GameState.room != 13) {
                                    beeper.BeepAcknowledge();
                                    ShipUtil.ResetBridge();
                                    GameState.room = 13;
                                }
                                break;

                            case 4:
                                if(GameState.room != 17) {
                                    beeper.BeepAcknowledge();
                                    GameState.room = 17;
                                }
                                break;

                            case 8:
                                // Outside a pirate port this waypoint has no effect. At a pirate
                                // port it shows a message, changes two map tiles and sets
                                // GameState.magic, which ProcessMovement later undoes.
                                if(isPiratePort) {
                                    ProgramUtil.Message(ObfuscationUtil.Deobfuscate(""));

                                    InteriorUtil.ChangeTile(GameState.spaceStationMap, 48, 32, 14, 78);
                                    InteriorUtil.ChangeTile(GameState.spaceStationMap, 21, 41, 82);
                                    GameState.magic = true;
                                }
                                break;

                            case 10:
                                if(GameState.room != 14) {
                                    beeper.BeepAcknowledge();
                                    GameState.room = 14;
                                }
                                break;

                            case 13:
                            case 40:
                                EnterDatabase();
                                break;

                            // The crew update runs just before the quarters room is entered, and
                            // only when it is actually entered.
                            case 15:
                                if(GameState.room != 16) {
                                    beeper.BeepAcknowledge();
                                    CrewUtil.Process();
                                    GameState.room = 16;
                                }
                                break;

                            case 19:
                                if(GameState.room != 15) {
                                    beeper.BeepAcknowledge();
                                    GameState.room = 15;
                                }
                                break;

                            case 26:
                                // This uses the same parity rule as the station menu, so the shop
                                // that opens matches the one the menu offered.
                                if((GameState.inSystem + GameState.inEntity) % 2 == 0) {
                                    EnterAddonsShop();
                                }
                                else if((GameState.inSystem + GameState.inEntity) % 2 == 1) {
                                    EnterPartsShop();
                                }
                                break;

                            case 28:
                                EnterBar();
                                break;

                            case 33:
                                EnterBank();
                                break;

                            case 35:
                                EnterScrapyard();
                                break;

                            case 37:
                                EnterPirateShop();
                                break;

                            case 39:
                                // At a pirate port the administration waypoint does nothing,
                                // matching the menu, which does not offer it there.
                                if (!isPiratePort) {
                                    EnterAdministration();
                                }
                                break;
                        }
                    }
                }
            }
        }

        /*
         * Sets the tile in front of the player as the one being looked at
         */
        private void DetectTile() {
            // Each direction maps to the neighbouring tile in front, using the same offsets as
            // AttemptToMoveInDirection; for example, direction 3 looks at (x+1, z-1).
            switch(GameState.player3dDirection) {
                case 0:
                    GameState.player3dLookingAtX = GameState.player3dX;
                    GameState.player3dLookingAtZ = GameState.player3dZ + 1;
                    break;

                case 1:
                    GameState.player3dLookingAtX = GameState.player3dX + 1;
                    GameState.player3dLookingAtZ = GameState.player3dZ + 1;
                    break;

                case 2:
                    GameState.player3dLookingAtX = GameState.player3dX + 1;
                    GameState.player3dLookingAtZ = GameState.player3dZ;
                    break;

                case 3:
                    GameState.player3dLookingAtX = GameState.player3dX + 1;
                    GameState.player3dLookingAtZ = GameState.player3dZ - 1;
                    break;

                case 4:
                    GameState.player3dLookingAtX = GameState.player3dX;
                    GameState.player3dLookingAtZ = GameState.player3dZ - 1;
                    break;

                case 5:
                    GameState.player3dLookingAtX = GameState.player3dX - 1;
                    GameState.player3dLookingAtZ = GameState.player3dZ - 1;
                    break;

                case 6:
                    GameState.player3dLookingAtX = GameState.player3dX - 1;
                    GameState.player3dLookingAtZ = GameState.player3dZ;
                    break;

                case 7:
                    GameState.player3dLookingAtX = GameState.player3dX - 1;
                    GameState.player3dLookingAtZ = GameState.player3dZ + 1;
                    break;
            }
        }

        private void DetectAvatar() {
            // The looked-at coordinates index the texture array directly. Both timers call
            // DetectTile immediately before this, which replaces the -1 values a keypress leaves
            // behind.
            switch(GameState.texture3dTiles[GameState.player3dLookingAtX, GameState.player3dLookingAtZ]) {
                // Each avatar texture picks a random frame from its own block of four: texture 62
                // gives frames 0–3, 63 gives 4–7, and so on up to 67 giving 20–23, while 68 gives
                // 27–30. Other textures start no conversation.
                case 62:
                    Converse((byte)random.Next(4));
                    break;

                case 68:
                    Converse((byte)(27 + random.Next(4)));
                    break;

                case 63:
                    Converse((byte)(4 + random.Next(4)));
                    break;

                case 64:
                    Converse((byte)(8 + random.Next(4)));
                    break;

                case 65:
                    Converse((byte)(12 + random.Next(4)));
                    break;

                case 66:
                    Converse((byte)(16 + random.Next(4)));
                    break;

                case 67:
                    Converse((byte)(20 + random.Next(4)));
                    break;
            }
        }

        private void Converse(byte frame) {
            // The conversation index ranges from 0 to 32. Index 0 is kept only for frames 4–7; any
            // other frame redraws from 1–32, so it never gets conversation 0.
            int conversationIndex = random.Next(33);

            if(conversationIndex==0 && (frame<4 || frame>7)) {
                conversationIndex = 1 + random.Next(32);
            }

            // With doggos set, frames 0–3 are shifted to 27–30, the same block texture 68 uses.
            if(GameState.doggos && frame>=0 && frame<=3) {
                frame += 27;
            }

            // One roll in five replaces the patron text with random nonsense; otherwise the text
            // key is "patronConversation" followed by the index, for example
            // "patronConversation12".
            GameState.conversation = new Transmission(frame, -1, -1, -1, -1, random.Next(5)==0 ? LanguageUtil.GetRandomNonsense() : ProgramState.language.GetText("patronConversation" + conversationIndex.ToString()));
            GameState.conversationCanBeRecruited = false;
        }

        private void HandleConversation() {
            // Any of the four keys dismisses the conversation and also clears the job index and
            // the recruit flag.
            if(input.lKey || input.spaceKey || input.enterKey || input.escapeKey) {
                beeper.BeepMessage();
                GameState.jobIndex = -1;
                GameState.conversation = null;
                GameState.conversationCanBeRecruited = false;
            }
        }

        private void DetectAirlock(Entity entity) {
            // The airlock is tile (28,32) facing direction 2 (+X); the message appears only when
            // the entity cannot be docked at.
            if(GameState.player3dX == 28 && GameState.player3dZ == 32 && GameState.player3dDirection == 2) {
                if(!EntityUtil.CanDockAt(entity)) {
                    beeper.BeepMessage();
                    ProgramUtil.Message(ProgramState.language.GetText("airlockDoor"));
                }
            }
        }

        private void DetectMagic() {
            // Stepping manually onto (36,19) shows a message and changes tile (37,19); stepping
            // onto (36,20) only shows a message.
            if(GameState.player3dX == 36 && GameState.player3dZ == 19) {
                beeper.BeepMessage();
                ProgramUtil.Message(ObfuscationUtil.Deobfuscate(""));

                InteriorUtil.ChangeTile(GameState.spaceStationMap, 37, 19, 4, 6);
            }

            if(GameState.player3dX == 36 && GameState.player3dZ == 20) {
                beeper.BeepMessage();
                ProgramUtil.Message(ObfuscationUtil.Deobfuscate(""));
            }
        }

        private void ProcessPathFinding() {
            // Path-finding has two phases. With no current hop, it picks one; with a hop set, it
            // steps one tile toward it.
            if(GameState.seekingWaypoint > -1) {
                if(GameState.moveToWaypoint == -1) {
                    /*
                     * Project a path from the nearest waypoint
                     */
                    int minSqrDist = int.MaxValue;
                    short nearestWaypoint = -1;

                    for(short w=0; w<InteriorMap.INTERIOR_WAYPOINTS.GetLength(0); w++) {
                        int dx = GameState.player3dX - InteriorMap.INTERIOR_WAYPOINTS[w,0];
                        int dz = GameState.player3dZ - InteriorMap.INTERIOR_WAYPOINTS[w,1];

                        int sqrDist = dx*dx + dz*dz;

                        if(sqrDist < minSqrDist) {
                            minSqrDist = sqrDist;
                            nearestWaypoint = w;
                        }
                    }

                    // When the player stands on a waypoint, the route table gives the next hop
                    // toward the destination. Otherwise the player first walks to the nearest
                    // waypoint, and the table is used once it is reached.
                    if(minSqrDist == 0) {
                        GameState.moveToWaypoint = InteriorMap.INTERIOR_NAV_ROUTES[nearestWaypoint,GameState.seekingWaypoint];
                    }
                    else {
                        GameState.moveToWaypoint = nearestWaypoint;
                    }
                }
                else {
                    int waypointX = InteriorMap.INTERIOR_WAYPOINTS[GameState.moveToWaypoint,0];
                    int waypointZ = InteriorMap.INTERIOR_WAYPOINTS[GameState.moveToWaypoint,1];

                    // Faces toward the hop in one of eight directions before stepping, so the
                    // camera turns to match the direction of travel.
                    if(waypointX == GameState.player3dX) {
                        if(waypointZ < GameState.player3dZ) {
                            GameState.player3dDirection = 4;
                        }

                        if(waypointZ > GameState.player3dZ) {
                            GameState.player3dDirection = 0;
                        }
                    }

                    if(waypointX < GameState.player3dX) {
                        if(waypointZ == GameState.player3dZ) {
                            GameState.player3dDirection = 6;
                        }

                        if(waypointZ < GameState.player3dZ) {
                            GameState.player3dDirection = 5;
                        }

                        if(waypointZ > GameState.player3dZ) {
                            GameState.player3dDirection = 7;
                        }
                    }

                    if(waypointX > GameState.player3dX) {
                        if(waypointZ == GameState.player3dZ) {
                            GameState.player3dDirection = 2;
                        }

                        if(waypointZ < GameState.player3dZ) {
                            GameState.player3dDirection = 3;
                        }

                        if(waypointZ > GameState.player3dZ) {
                            GameState.player3dDirection = 1;
                        }
                    }

                    // Each axis moves at most one tile per pass, so a hop that differs on both
                    // axes is taken diagonally. Wall passability is not checked here; the route
                    // table must link waypoints with open straight or diagonal lines.
                    if(waypointX < GameState.player3dX) {
                        GameState.player3dX--;
                    }

                    if(waypointX > GameState.player3dX) {
                        GameState.player3dX++;
                    }

                    if(waypointZ < GameState.player3dZ) {
                        GameState.player3dZ--;
                    }

                    if(waypointZ > GameState.player3dZ) {
                        GameState.player3dZ++;
                    }

                    // The hop is cleared on arrival unless the camera was still moving on the last
                    // timer tick; in that case the next pass, with nothing left to step, clears
                    // it.
                    if(!cameraMoving) {
                        if(GameState.player3dX == waypointX && GameState.player3dZ == waypointZ) {
                            GameState.moveToWaypoint = -1;
                        }
                    }

                    // Arrival at the destination is judged by position only. DetectWaypoint runs
                    // before the facing is set, so if the facing does not match yet, detection
                    // happens when the turn timer settles, with seekingWaypoint by then cleared.
                    if(GameState.player3dX == InteriorMap.INTERIOR_WAYPOINTS[GameState.seekingWaypoint,0] && GameState.player3dZ == InteriorMap.INTERIOR_WAYPOINTS[GameState.seekingWaypoint,1]) {
                        DetectWaypoint();
                        GameState.player3dDirection = InteriorMap.INTERIOR_WAYPOINTS[GameState.seekingWaypoint,2];
                        GameState.moveToWaypoint = -1;
                        GameState.seekingWaypoint = -1;
                    }
                }
            }
        }

        private void ProcessTimers(long currentTime, System system) {
            ProcessMovementTimer(currentTime);
            ProcessTurnTimer(currentTime);

            // The system tick runs only when there is a current system; the movement and turn
            // timers run regardless.
            if(system != null) {
                ProcessSystemTimer(system, currentTime);
            }
        }

        private void ProcessMovementTimer(long currentTime) {
            // Every 50 ms the camera moves one unit on each axis toward 8 times the player's tile.
            // A straight or diagonal one-tile step therefore takes 8 ticks, about 400 ms.
            if(currentTime >= lastMoveTime + 50L) {
                cameraMoving = false;

                if(GameState.camera3dX < 8d*GameState.player3dX) {
                    GameState.camera3dX++;
                    cameraMoving = true;
                }
                if(GameState.camera3dX > 8d*GameState.player3dX) {
                    GameState.camera3dX--;
                    cameraMoving = true;
                }
                if(GameState.camera3dZ < 8d*GameState.player3dZ) {
                    GameState.camera3dZ++;
                    cameraMoving = true;
                }
                if(GameState.camera3dZ > 8d*GameState.player3dZ) {
                    GameState.camera3dZ--;
                    cameraMoving = true;
                }

                // Detection runs once, when the camera comes to rest at a new position. The order
                // matters: DetectTile must set the looked-at tile before DetectAvatar reads it.
                if(!cameraMoving) {
                    if(lastCamera3dX != GameState.camera3dX || lastCamera3dZ != GameState.camera3dZ) {
                        if(GameState.seekingWaypoint == -1) {
                            DetectWaypoint();
                            DetectTile();
                            DetectAvatar();
                        }

                        // The rest position is recorded even while a destination is set, so
                        // intermediate hops do not trigger detection later.
                        lastCamera3dX = (int)GameState.camera3dX;
                        lastCamera3dZ = (int)GameState.camera3dZ;
                    }
                }

                lastMoveTime = currentTime;
            }
        }

        private void ProcessTurnTimer(long currentTime) {
            // Every 2 ms the angle moves 5 degrees toward the direction's target. Targets are
            // multiples of 45, so the angle lands on them exactly.
            if(currentTime >= lastTurnTime + 2L) {
                double angle = MathsUtil.WrapValue(GameState.camera3dAngleY);
                bool cameraTurning = false;

                double target = GameState.player3dDirection * 45;

                // These two branches take the short way across 0/360. For example, from angle 0 to
                // target 315 the angle turns by -5, 9 steps, instead of 63 steps upward.
                if((angle < 180) && (target > (angle + 180))) {
                    angle = angle - 5d;
                    cameraTurning = true;
                }
                else if((angle > 180) && (target < (angle - 180))) {
                    angle = angle + 5d;
                    cameraTurning = true;
                }
                else if(target > angle) {
                    angle = angle + 5d;
                    cameraTurning = true;
                }
                else if(target < angle) {
                    angle = angle - 5d;
                    cameraTurning = true;
                }

                GameState.camera3dAngleY = angle;

                // Detection runs once a turn ends at a new angle, which also catches waypoints
                // reached before the facing matched.
                if(!cameraTurning) {
                    if(lastCameraAngleY != (int)GameState.camera3dAngleY) {
                        if(GameState.seekingWaypoint == -1) {
                            DetectWaypoint();
                            DetectTile();
                            DetectAvatar();
                        }

                        lastCameraAngleY = (int)GameState.camera3dAngleY;
                    }
                }

                lastTurnTime = currentTime;
            }
        }

        private void ProcessSystemTimer(System system, long currentTime) {
            // Advances the current system every 100 ms while the player is inside.
            if(currentTime >= lastSystemEntityAngleTime + 100L) {
                system.Tick();
                lastSystemEntityAngleTime = currentTime;
            }
        }

        private void EnterDatabase() {
            if(GameState.room != 0) {
                beeper.BeepAcknowledge();
                GameState.room = 0;
                // Entering the database clears the current menu and refreshes the database fade,
                // unlike the shop entries, which load a room menu.
                GameState.currentMenu = null;
                Graphics2D.RefreshDatabaseFade();
            }
        }

        private void NavigateToExit(Entity entity, bool isPiratePort) {
            int minSqrDist = int.MaxValue;
            short nearestWaypoint = -1;

            // Uses the same nearest-waypoint search as ProcessPathFinding, with the lowest index
            // winning ties.
            for(short w=0; w<InteriorMap.INTERIOR_WAYPOINTS.GetLength(0); w++) {
                int dx = GameState.player3dX - InteriorMap.INTERIOR_WAYPOINTS[w,0];
                int dz = GameState.player3dZ - InteriorMap.INTERIOR_WAYPOINTS[w,1];

                int sqrDist = dx*dx + dz*dz;

                if(sqrDist < minSqrDist) {
                    minSqrDist = sqrDist;
                    nearestWaypoint = w;
                }
            }

            // When docked with no fine, or at a pirate port, the player leaves at once if the
            // nearest waypoint index is 22 or less; otherwise the player is routed to waypoint 22
            // first. For example, standing nearest waypoint 26 means a walk to 22. An outstanding
            // fine at a normal station sends the player to administration (39) instead.
            if(EntityUtil.CanDockAt(entity)) {
                if(GameState.fine <= 0 || isPiratePort) {
                    if(nearestWaypoint <= 22) {
                        Leave();
                    }
                    else {
                        SeekWaypoint(22);
                    }
                }
                else {
                    SeekWaypoint(39);
                }
            }
            else {
                Leave();
            }
        }

        private void Leave() {
            beeper.BeepAcknowledge();
            // The room and path are reset before the destruct check, so even a blocked exit
            // returns the player to the default ship room; only the transition is withheld.
            GameState.room = Constant.ROOM_SHIP_DEFAULT;
            GameState.moveToWaypoint = -1;
            GameState.seekingWaypoint = -1;

            if(GameState.destructionSystemOn) {
                ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn"));
            }
            else {
                GameUtil.Transition(GameState.zoom, 0);
            }
        }

        private void EnterAddonsShop() {
            if(GameState.room != 4) {
                beeper.BeepAcknowledge();
                GameState.room = 4;
                // Each shop entry guards against re-entry and loads that room's menu into
                // currentMenu; the bank entry below sets no menu.
                GameState.currentMenu = GameUtil.GetRoomMenu(GameState.room);
            }
        }

        private void EnterPartsShop() {
            if(GameState.room != 3) {
                beeper.BeepAcknowledge();
                GameState.room = 3;
                GameState.currentMenu = GameUtil.GetRoomMenu(GameState.room);
            }
        }

        private void EnterScrapyard() {
            if(GameState.room != 6) {
                beeper.BeepAcknowledge();
                GameState.room = 6;
                GameState.currentMenu = GameUtil.GetRoomMenu(GameState.room);
            }
        }

        private void EnterBar() {
            if(GameState.room != 1) {
                beeper.BeepAcknowledge();
                GameState.room = 1;
                GameState.currentMenu = GameUtil.GetRoomMenu(GameState.room);
            }
        }

        private void EnterBank() {
            if(GameState.room != 10) {
                beeper.BeepAcknowledge();
                GameState.room = 10;
            }
        }

        private void EnterPirateShop() {
            if(GameState.room != 8) {
                beeper.BeepAcknowledge();

                Entity entity = PlayerUtil.GetCurrentEntity(PlayerUtil.GetCurrentSystem());

                // The first visit to a pirate shop grants collectible 253 once, runs the
                // collectibles check, shows a message and sets the headline with the entity's
                // name; later visits skip all of this.
                if(!AttributeUtil.Contains(GameState.collectibles, 253)) {
                    AttributeUtil.Add(GameState.collectibles, 253);
                    GameUtil.CheckCollectibles();
                    ProgramUtil.Message(ProgramState.language.GetText("collectedCollectible", ProgramState.language.GetTileName(253)));
                    GameState.headline = ProgramState.language.GetText("eventCollectible") + entity.name;
                }

                GameState.room = 8;
                GameState.currentMenu = GameUtil.GetRoomMenu(GameState.room);
            }
        }

        private void EnterAdministration() {
            if(GameState.room != 12) {
                // The bounty ships are refreshed before the room switches, on each entry into
                // administration; unlike the other rooms, this entry makes no beep.
                InterfaceUtil.UpdateBountyShips();
                GameState.room = 12;
            }
        }
    }
}
