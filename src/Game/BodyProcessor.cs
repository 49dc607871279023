/*
 * Runs one frame of play while the player is on an entity of the current system. Process reads the
 * player's tile position and caches the ground and air tiles under and around it into GameState.
 * In perspective 0 it then passes input to whichever interface GameState.userInterface selects:
 * the main interface, which moves the player and performs context-menu actions on the entity's
 * tile grids, or a terraformer, energy funnel, ship factory or petroop pump screen. After input, a
 * set of millisecond timers advance the system, mining, active tiles, particles, clouds and waves,
 * and a pending superstructure check is resolved last. Most shared state lives in the static
 * GameState and ProgramState, so the tiles cached at the start of Process are what every later
 * step reads.
 */
namespace Game
{
    /// <summary>
    /// Instance state is limited to the per-timer timestamps, the shared Random and the input and
    /// sound dependencies; everything else it reads or writes is static game state.
    /// </summary>
    internal class BodyProcessor
    {
        /// <summary>
        /// Each last...Update field holds the GetMillis value at which its timer last fired. They
        /// start at 0, so every timer fires on the first Process call, and each timer compares
        /// currentTime against its own field plus its own delay.
        /// </summary>
        private long lastSystemEntityAngleUpdate;
        private long lastMineUpdate;
        private long lastCosmosUpdate;
        private long lastParticlesUpdate;
        private long lastCloudsUpdate;
        private long lastWaveSpawnUpdate;
        private long lastWaveProcessUpdate;
        /// <summary>
        /// One Random serves every random choice in this class: bird and wave spawn positions,
        /// salvage quantities, bonus drops, portal entities, zoom-out drift and particle offsets.
        /// </summary>
        private readonly global::System.Random random;
        private Beeper beeper;
        /// <summary>
        /// Key states are read straight from this Input object each frame; nothing in this class
        /// clears them.
        /// </summary>
        private Input input;

        /// <summary>
        /// Only stores the dependencies and creates the Random; no timer or game state is touched
        /// until Process runs.
        /// </summary>
        public BodyProcessor(Input input, Beeper beeper)
        {
            this.input = input;
            this.beeper = beeper;
            this.random = new global::System.Random();
        }

        /// <summary>
        /// Called once per frame. The order matters: the transient position and tiles must be
        /// refreshed before any interface reads transientGroundTile or transientAirTile, and timers
        /// run after input, so a mine started this frame can be counted down by the same call's
        /// mining timer.
        /// </summary>
        public void Process()
        {
            // Captured once so every timer in this frame compares against the same instant.
            long currentTime = ProgramUtil.GetMillis();
            System system = PlayerUtil.GetCurrentSystem();
            Entity entity = PlayerUtil.GetCurrentEntity(system);
            // Both flags are cleared at the start of every frame; this class never sets them back
            // to true.
            GameState.bodyHasTerraformer = GameState.bodyHasEnergyFunnel = false;
            EntityUtil.UpdateTransientPosition(entity);
            // Uses the transient tile coordinates that UpdateTransientPosition has just written.
            this.GrabGroundAndAir(system, entity, GameState.transientPlayerTileX, GameState.transientPlayerTileZ);
            // Input is handled only in perspective 0; in any other perspective the timers below
            // still run, so the world keeps animating.
            if (GameState.perspective == 0)
            {
                // userInterface values 0 to 4 pick the handler; any other value leaves input
                // unhandled this frame.
                switch (GameState.userInterface)
                {
                    case 0:
                        this.ProcessMainInterface(system, entity, GameState.transientPlayerTileX, GameState.transientPlayerTileZ);
                        break;
                    case 1:
                        this.ProcessTerraformerInterface(entity);
                        break;
                    case 2:
                        this.ProcessEnergyFunnelInterface(system, entity, GameState.transientPlayerTileX, GameState.transientPlayerTileZ);
                        break;
                    case 3:
                        this.ProcessShipFactoryInterface(entity);
                        break;
                    case 4:
                        this.ProcessPetroopPumpInterface(entity);
                        break;
                }
            }

            this.ProcessTimers(system, entity, currentTime);
            // A superstructure check is requested by setting both coordinates to non-negative
            // values; CheckAreaForSuperStructure sets them back to -1, so each request is handled
            // once.
            if (GameState.checkForSuperStructureX > -1 && GameState.checkForSuperStructureZ > -1)
            {
                this.CheckAreaForSuperStructure(system, entity, GameState.checkForSuperStructureX, GameState.checkForSuperStructureZ);
            }
        }

        /// <summary>
        /// Fills the GameState tile cache for the player's tile: a reflection tile, the raw ground
        /// and air tiles, the four neighbouring ground tiles and a derived air status. Positions
        /// outside the active editable area zero the cache, so later code reads tile 0 rather than
        /// stale values.
        /// </summary>
        private void GrabGroundAndAir(System system, Entity entity, int playerTileX, int playerTileZ)
        {
            // Half sizes use integer division, so an odd editable width of 63 gives a half of 31.
            int width = entity.GetWidth(), editableWidth = entity.GetEditableWidth(), editableDepth = entity.GetEditableDepth(), halfEditableWidth = editableWidth / 2, halfEditableDepth = editableDepth / 2;
            // Offsets are measured from the centre of the active editable half; on the flip side
            // the editable width is subtracted first, so both halves share the same centred
            // coordinates.
            float tileOffsetX = playerTileX - (GameState.flipSide ? editableWidth : 0) - halfEditableWidth, tileOffsetZ = playerTileZ - halfEditableDepth;
            // Scales the offset by about five-sixths and adds the centre back, pulling the
            // reflected position toward the middle. For example, with halfEditableWidth 32 and no
            // flip, a player at tile 44 has offset 12 and maps to about tile 42; the int cast
            // truncates toward zero, so float rounding can move the result by one.
            GameState.transientReflectionX = (int) ((GameState.flipSide ? editableWidth + halfEditableWidth : halfEditableWidth) + (tileOffsetX * 0.8333333f));
            GameState.transientReflectionZ = (int) (halfEditableDepth + (tileOffsetZ * 0.8333333f));
            // X is checked against the full width of both halves while Z uses the editable depth;
            // outside those bounds the reflection tile is 0.
            if (GameState.transientReflectionX >= 0 && GameState.transientReflectionX < width && GameState.transientReflectionZ >= 0 && GameState.transientReflectionZ < editableDepth)
            {
                GameState.transientReflectionTile = entity.GetGround(GameState.transientReflectionX, GameState.transientReflectionZ);
            }
            else
            {
                GameState.transientReflectionTile = 0;
            }

            // The default editable column range is [0, editableWidth); on flippable entities the
            // flip side moves it to [editableWidth, width).
            int editableFrom = 0, editableTo = editableWidth;
            if (entity.CanFlip())
            {
                editableFrom = GameState.flipSide ? editableWidth : 0;
                editableTo = GameState.flipSide ? width : editableWidth;
            }

            // System types 1, 3 and 7 count as sunless here; hasSun only matters for air tile 110
            // below.
            bool hasSun = system.type != 1 && system.type != 7 && system.type != 3;
            // Outside the active editable half the player has no tiles at all, and the else branch
            // zeroes the whole cache.
            if (playerTileX >= editableFrom && playerTileX < editableTo && playerTileZ >= 0 && playerTileZ < editableDepth)
            {
                // The centre tiles use the Raw accessors while the neighbours use GetGround; at
                // the grid edges the neighbour coordinates (z - 1 at row 0, x - 1 at column 0)
                // fall outside the editable range.
                GameState.transientGroundTile = entity.GetGroundRaw(playerTileX, playerTileZ);
                GameState.transientGroundTileNorth = entity.GetGround(playerTileX, playerTileZ - 1);
                GameState.transientGroundTileEast = entity.GetGround(playerTileX + 1, playerTileZ);
                GameState.transientGroundTileSouth = entity.GetGround(playerTileX, playerTileZ + 1);
                GameState.transientGroundTileWest = entity.GetGround(playerTileX - 1, playerTileZ);
                GameState.transientAirTile = entity.GetAirRaw(playerTileX, playerTileZ);
                // Sorts the air tile into a transientAirStatus code from 0 to 9. Tiles not listed
                // give 0, and several statuses depend on what lies next to the player's tile.
                switch (GameState.transientAirTile)
                {
                    case 86:
                    case 87:
                    case 88:
                    case 89:
                    case 90:
                    case 91:
                    case 92:
                        // Air tiles 86 to 92 share status 1; ToggleTile maps each of them to one
                        // of the status-2 tiles below and back again.
                        GameState.transientAirStatus = 1;
                        break;
                    case 105:
                    case 106:
                    case 107:
                    case 108:
                    case 112:
                    case 113:
                    case 117:
                        GameState.transientAirStatus = 2;
                        break;
                    case 121:
                        // Status 4 when any of the four checks succeeds (ground 101 or 100
                        // adjacent, air 94 or 122 adjacent), otherwise 3. The checks short-circuit
                        // from left to right.
                        if (TileUtil.IsAdjacentToGround(entity, playerTileX, playerTileZ, 101) || TileUtil.IsAdjacentToGround(entity, playerTileX, playerTileZ, 100) || TileUtil.IsAdjacentToAir(entity, playerTileX, playerTileZ, 94) || TileUtil.IsAdjacentToAir(entity, playerTileX, playerTileZ, 122))
                        {
                            GameState.transientAirStatus = 4;
                        }
                        else
                        {
                            GameState.transientAirStatus = 3;
                        }

                        break;
                    case 110:
                        // Tile 110 gives 5 in a sunless system; with a sun, adjacent ground 101
                        // gives 6 and anything else gives 7.
                        if (hasSun)
                        {
                            if (TileUtil.IsAdjacentToGround(entity, playerTileX, playerTileZ, 101))
                            {
                                GameState.transientAirStatus = 6;
                            }
                            else
                            {
                                GameState.transientAirStatus = 7;
                            }
                        }
                        else
                        {
                            GameState.transientAirStatus = 5;
                        }

                        break;
                    case 157:
                        // Tile 157 gives 9 when ground 20, air 20 or ground 234 is adjacent, or
                        // when the player's own ground is 20; otherwise it gives 8.
                        if (TileUtil.IsAdjacentToGround(entity, playerTileX, playerTileZ, 20) || TileUtil.IsAdjacentToAir(entity, playerTileX, playerTileZ, 20) || TileUtil.IsAdjacentToGround(entity, playerTileX, playerTileZ, 234) || GameState.transientGroundTile == 20)
                        {
                            GameState.transientAirStatus = 9;
                        }
                        else
                        {
                            GameState.transientAirStatus = 8;
                        }

                        break;
                    case 111:
                        // Tile 111 uses the opposite numbering from 157: a match on any adjacency
                        // check gives 8 and no match gives 9.
                        if (TileUtil.IsAdjacentToGround(entity, playerTileX, playerTileZ, 1) || TileUtil.IsAdjacentToAir(entity, playerTileX, playerTileZ, 1) || TileUtil.IsAdjacentToAir(entity, playerTileX, playerTileZ, 32) || TileUtil.IsAdjacentToGround(entity, playerTileX, playerTileZ, 102) || TileUtil.IsAdjacentToAir(entity, playerTileX, playerTileZ, 102))
                        {
                            GameState.transientAirStatus = 8;
                        }
                        else
                        {
                            GameState.transientAirStatus = 9;
                        }

                        break;
                    default:
                        GameState.transientAirStatus = 0;
                        break;
                }
            }
            else
            {
                GameState.transientAirStatus = 0;
                // The chained assignment zeroes all six tile fields at once; the status was zeroed
                // on the line above.
                GameState.transientGroundTile = GameState.transientAirTile = GameState.transientGroundTileNorth = GameState.transientGroundTileEast = GameState.transientGroundTileSouth = GameState.transientGroundTileWest = 0;
            }
        }

        /// <summary>
        /// Movement and the tile menu are suspended for the whole mining animation: while mineTick
        /// is non-zero the player can neither move nor choose another action until
        /// ProcessMiningTimer counts it down to 0.
        /// </summary>
        private void ProcessMainInterface(System system, Entity entity, int playerTileX, int playerTileZ)
        {
            if (GameState.mineTick == 0)
            {
                // Each entity type gets its own movement box for bodyPos. For a moon, X runs from
                // -96 to 32 and Z from -24 to 24. For moons, planets and comets the X range
                // reaches three times further into the negatives than into the positives, while
                // gas giants and other types are symmetric.
                switch (entity.type)
                {
                    case EntityType.MoonType:
                        this.ProcessMovement(entity, -96, 32, -24, 24);
                        break;
                    case EntityType.PlanetType:
                        this.ProcessMovement(entity, -192, 64, -48, 48);
                        break;
                    case EntityType.GasGiantType:
                        this.ProcessMovement(entity, -128, 128, -64, 64);
                        break;
                    case EntityType.CometType:
                        this.ProcessMovement(entity, -48, 16, -12, 12);
                        break;
                    default:
                        this.ProcessMovement(entity, -64, 64, -32, 32);
                        break;
                }

                this.ProcessTileMenu(system, entity, playerTileX, playerTileZ);
            }
        }

        /// <summary>
        /// Moves the player one tile per frame for each held direction, clamped to the given box,
        /// but only while ProgramState.typing is false and action 3 can be performed. Each
        /// direction is tested separately, so two keys move diagonally, and the last direction
        /// tested sets shipDirection, which makes right win over left, left over down and down over
        /// up.
        /// </summary>
        private void ProcessMovement(Entity entity, int minBodyPosX, int maxBodyPosX, int minBodyPosZ, int maxBodyPosZ)
        {
            if (!ProgramState.typing)
            {
                if (ActionUtil.CanPerform(3))
                {
                    if (input.upKey || input.wKey)
                    {
                        // The bound is checked before the step, so bodyPosZ stops exactly at
                        // minBodyPosZ. shipDirection and the flipper check still update when the
                        // player is pinned against the edge.
                        if (GameState.bodyPosZ > minBodyPosZ)
                        {
                            GameState.bodyPosZ -= 1;
                        }

                        // Direction codes run clockwise from up: 0 up, 1 right, 2 down, 3 left.
                        GameState.shipDirection = 0;
                        // Checked after every single step, so a flipper position reached by any
                        // direction key switches sides at once.
                        this.CheckFlippers(entity, beeper);
                    }

                    if (input.downKey || input.sKey)
                    {
                        if (GameState.bodyPosZ < maxBodyPosZ)
                        {
                            GameState.bodyPosZ += 1;
                        }

                        GameState.shipDirection = 2;
                        this.CheckFlippers(entity, beeper);
                    }

                    if (input.leftKey || input.aKey)
                    {
                        if (GameState.bodyPosX > minBodyPosX)
                        {
                            GameState.bodyPosX -= 1;
                        }

                        GameState.shipDirection = 3;
                        this.CheckFlippers(entity, beeper);
                    }

                    if (input.rightKey || input.dKey)
                    {
                        if (GameState.bodyPosX < maxBodyPosX)
                        {
                            GameState.bodyPosX += 1;
                        }

                        GameState.shipDirection = 1;
                        this.CheckFlippers(entity, beeper);
                    }

                    // The camera trails the player with a dead zone of 20 tiles in X and 10 in Z
                    // and moves one tile per frame once the player leaves it. Each camera step
                    // also counts tileFrame down through 2, 1, 0 and wraps back to 2.
                    if (GameState.bodyPosX < GameState.bodyCamPosX - 20)
                    {
                        GameState.bodyCamPosX -= 1;
                        if (--GameState.tileFrame < 0)
                        {
                            GameState.tileFrame = 2;
                        }
                    }

                    if (GameState.bodyPosX > GameState.bodyCamPosX + 20)
                    {
                        GameState.bodyCamPosX += 1;
                        if (--GameState.tileFrame < 0)
                        {
                            GameState.tileFrame = 2;
                        }
                    }

                    if (GameState.bodyPosZ < GameState.bodyCamPosZ - 10)
                    {
                        GameState.bodyCamPosZ -= 1;
                        if (--GameState.tileFrame < 0)
                        {
                            GameState.tileFrame = 2;
                        }
                    }

                    if (GameState.bodyPosZ > GameState.bodyCamPosZ + 10)
                    {
                        GameState.bodyCamPosZ += 1;
                        if (--GameState.tileFrame < 0)
                        {
                            GameState.tileFrame = 2;
                        }
                    }

                    // Copies side and position onto the entity on every frame that movement is
                    // allowed, even when no key is pressed.
                    entity.flipSide = GameState.flipSide;
                    entity.lastPlayerX = GameState.bodyPosX;
                    entity.lastPlayerZ = GameState.bodyPosZ;
                }
                else if (input.upKey || input.wKey || input.downKey || input.sKey || input.leftKey || input.aKey || input.rightKey || input.dKey)
                {
                    ActionUtil.FlagCannotPerform(beeper);
                }
            }
        }

        /// <summary>
        /// Recomputes which context actions Sdars may offer from the entity type, the cached tiles
        /// and the build state, then performs the action Sdars.GetAction returns for the body
        /// context menu. Backspace is a direct shortcut for deconstruct, and g, space and k for
        /// interface. Nothing runs while typing or while keyLock is set.
        /// </summary>
        private void ProcessTileMenu(System system, Entity entity, int playerTileX, int playerTileZ)
        {
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                // Any key press hides the tile info panel; an info action later in the same call
                // can show it again.
                if (input.GetAnyKey())
                {
                    GameState.showInfoForTile = -1;
                }

                // showTileMenu requires a tile-bearing entity type, a location other than system 0
                // with entity 0, and a system that is not one of the three special systems stored
                // in GameState.
                bool showTileMenu = (entity.type == EntityType.MoonType || entity.type == EntityType.PlanetType || entity.type == EntityType.RocksType || entity.type == EntityType.GasGiantType || entity.type == EntityType.StationType || entity.type == EntityType.CometType) && (GameState.inSystem != 0 || GameState.inEntity != 0) && GameState.inSystem != GameState.lintorianSystem && GameState.inSystem != GameState.beeboopSystem && GameState.inSystem != GameState.grogSystem;
                Sdars.availableActions[Sdars.ACTION_TRACK] = showTileMenu && GameState.buildMenuOpen;
                Sdars.availableActions[Sdars.ACTION_PLACE_PLAN] = showTileMenu && entity.type != EntityType.StationType;
                // Interface is offered when the entity itself can be docked at, or when the player
                // stands on one of the tiles that InterfaceWith handles; this tile list and
                // InterfaceWith's branches must stay in step.
                Sdars.availableActions[Sdars.ACTION_INTERFACE] = EntityUtil.CanDockAt(entity) || GameState.transientGroundTile == 126 || GameState.transientAirTile == 126 || GameState.transientAirTile == 211 || GameState.transientAirTile == 215 || GameState.transientAirTile == 216 || GameState.transientAirTile == 217 || GameState.transientAirTile == Constant.TILE_PL_SYSTEM;
                // Info and interface are mutually exclusive: info is offered only when no
                // interface is available.
                Sdars.availableActions[Sdars.ACTION_INFO] = !Sdars.availableActions[Sdars.ACTION_INTERFACE];
                // Reads the air tile through GetAir directly rather than through the cached
                // transientAirTile.
                Sdars.availableActions[Sdars.ACTION_TOGGLE] = TileUtil.IsTogglable(entity.GetAir(playerTileX, playerTileZ));
                Sdars.availableActions[Sdars.ACTION_FLIP] = entity.CanFlip();
                // Beam-in is also allowed outside showTileMenu when the air tile is a collectible,
                // but never on stations, never while the build menu is open and never when an
                // interface is offered.
                Sdars.availableActions[Sdars.ACTION_BEAM_IN] = entity.type != EntityType.StationType && (showTileMenu || GameState.transientAirTile >= Constant.EXT_TYPE_COLLECTIBLE_DEFAULT) && !GameState.buildMenuOpen && !Sdars.availableActions[Sdars.ACTION_INTERFACE];
                // On a station, beam-out is allowed only when the tracked cargo is 126; elsewhere
                // any tracked cargo works. In both cases GetBay must return a bay index above -1.
                Sdars.availableActions[Sdars.ACTION_BEAM_OUT] = (entity.type != EntityType.StationType || (entity.type == EntityType.StationType && GameState.trackCargo == 126)) && showTileMenu && GameState.trackCargo > -1 && InventoryUtil.GetBay(GameState.trackCargo) > -1;
                Sdars.availableActions[Sdars.ACTION_BUILD] = showTileMenu && GameState.buildMenuOpen;
                Sdars.availableActions[Sdars.ACTION_BUILD_MENU_TOGGLE] = showTileMenu && entity.type != EntityType.StationType;
                Sdars.availableActions[Sdars.ACTION_DECONSTRUCT] = showTileMenu;
                Sdars.availableActions[Sdars.ACTION_COLLECT] = showTileMenu && entity.type != EntityType.StationType;
                Sdars.availableActions[Sdars.ACTION_MINE] = showTileMenu && entity.type != EntityType.StationType;
                // The build-menu cursor moves only while the menu is open and the transmissions
                // panel is closed.
                if (showTileMenu)
                {
                    if (GameState.buildMenuOpen)
                    {
                        if (!GameState.transmissionsOpen)
                        {
                            this.ProcessCursorControls();
                        }
                    }
                }

                // Performs the action Sdars.GetAction returns for the body context menu.
                switch (Sdars.GetAction(Sdars.BODY_CONTEXT_MENU))
                {
                    case Sdars.ACTION_TRACK:
                        // Track acts as a toggle: choosing the template that is already tracked
                        // clears it to -1, and any other choice replaces it.
                        if (GameState.trackBuildTemplate == -1)
                        {
                            GameState.trackBuildTemplate = GameState.buildChoice;
                        }
                        else if (GameState.trackBuildTemplate == GameState.buildChoice)
                        {
                            GameState.trackBuildTemplate = -1;
                        }
                        else
                        {
                            GameState.trackBuildTemplate = GameState.buildChoice;
                        }

                        break;
                    case Sdars.ACTION_PLACE_SIGN:
                        this.PlaceSign(playerTileX, playerTileZ);
                        break;
                    case Sdars.ACTION_PLACE_PLAN:
                        // If the air tile is already 239, place-plan deconstructs it instead, so
                        // the action works as a toggle for that tile.
                        if (entity.GetAir(playerTileX, playerTileZ) == 239)
                        {
                            this.Deconstruct(system, entity, playerTileX, playerTileZ);
                        }
                        else
                        {
                            this.BuildPlan(entity, playerTileX, playerTileZ);
                        }

                        break;
                    case Sdars.ACTION_INFO:
                        // With the build menu open, info describes the selected build template's
                        // tile instead of the tile under the player.
                        if (GameState.buildMenuOpen)
                        {
                            beeper.BeepMessage();
                            GameState.showInfoForTile = Constant.BUILD_MENU[GameState.buildChoice].tile;
                        }
                        else
                        {
                            this.GetTileInfo(entity, playerTileX, playerTileZ);
                        }

                        break;
                    case Sdars.ACTION_INTERFACE:
                        this.InterfaceWith(system, entity);
                        break;
                    case Sdars.ACTION_TOGGLE:
                        beeper.BeepAcknowledge();
                        this.ToggleTile(entity, playerTileX, playerTileZ);
                        break;
                    case Sdars.ACTION_FLIP:
                        beeper.BeepMessage();
                        GameState.flipSide = !GameState.flipSide;
                        break;
                    case Sdars.ACTION_BEAM_IN:
                        // ActionUtil.CanPerform takes a numeric action id; beam-in and collect
                        // share id 7, and deconstruct uses 18 both here and in the backspace
                        // shortcut.
                        if (ActionUtil.CanPerform(7))
                        {
                            this.BeamUp(system, entity, playerTileX, playerTileZ);
                        }
                        else
                        {
                            ActionUtil.FlagCannotPerform(beeper);
                        }

                        break;
                    case Sdars.ACTION_BEAM_OUT:
                        if (ActionUtil.CanPerform(8))
                        {
                            // The bay is fetched from GetBay again here; availability already
                            // required it to be above -1.
                            InventoryUtil.BeamDown(beeper, InventoryUtil.GetBay(GameState.trackCargo), entity, playerTileX, playerTileZ);
                        }
                        else
                        {
                            ActionUtil.FlagCannotPerform(beeper);
                        }

                        break;
                    case Sdars.ACTION_BUILD:
                        this.Build(entity, playerTileX, playerTileZ);
                        break;
                    case Sdars.ACTION_BUILD_MENU_TOGGLE:
                        this.ToggleBuildMenu();
                        break;
                    case Sdars.ACTION_DECONSTRUCT:
                        if (ActionUtil.CanPerform(18))
                        {
                            this.Deconstruct(system, entity, playerTileX, playerTileZ);
                        }
                        else
                        {
                            ActionUtil.FlagCannotPerform(beeper);
                        }

                        break;
                    case Sdars.ACTION_COLLECT:
                        if (ActionUtil.CanPerform(7))
                        {
                            this.Collect(entity, playerTileX, playerTileZ);
                        }
                        else
                        {
                            ActionUtil.FlagCannotPerform(beeper);
                        }

                        break;
                    case Sdars.ACTION_MINE:
                        if (ActionUtil.CanPerform(21))
                        {
                            this.Mine(entity);
                        }
                        else
                        {
                            ActionUtil.FlagCannotPerform(beeper);
                        }

                        break;
                    case Sdars.ACTION_ZOOM_OUT:
                        beeper.BeepMessage();
                        this.ZoomOut(entity);
                        break;
                }

                // Backspace is a shortcut for deconstruct whenever that action is available, and
                // it is recorded in Sdars.lastAction as if it had been chosen from the menu.
                if (input.backSpaceKey && Sdars.availableActions[Sdars.ACTION_DECONSTRUCT])
                {
                    Sdars.lastAction = Sdars.ACTION_DECONSTRUCT;
                    if (ActionUtil.CanPerform(18))
                    {
                        this.Deconstruct(system, entity, playerTileX, playerTileZ);
                    }
                    else
                    {
                        ActionUtil.FlagCannotPerform(beeper);
                    }
                }

                // In the same way, g, space or k trigger the interface action directly whenever it
                // is available.
                if (Sdars.availableActions[Sdars.ACTION_INTERFACE])
                {
                    if (input.gKey || input.spaceKey || input.kKey)
                    {
                        Sdars.lastAction = Sdars.ACTION_INTERFACE;
                        this.InterfaceWith(system, entity);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles a sign at (x, z) on the current system and entity. An existing sign is removed
        /// by shifting every later slot down one place; otherwise a new sign is created through
        /// InterfaceUtil. The table has 1024 slots, and signCount is decremented here only on
        /// removal.
        /// </summary>
        private void PlaceSign(int x, int z)
        {
            this.beeper.BeepAcknowledge();
            int signIndex = -1;
            for (int signIterator = 0; signIterator < 1024; signIterator++)
            {
                Sign sign = GameState.signs[signIterator];
                if (sign != null && sign.x == x && sign.z == z && sign.systemIndex == GameState.inSystem && sign.entityIndex == GameState.inEntity)
                {
                    signIndex = signIterator;
                }

                // Once a match is found, that slot and every later slot take the next slot's sign,
                // so the match is overwritten and the array stays packed; the final slot becomes
                // null. For a match at slot 5, slot 5 takes slot 6's sign and so on up to slot
                // 1023.
                if (signIndex > -1)
                {
                    if (signIterator < 1023)
                    {
                        GameState.signs[signIterator] = GameState.signs[signIterator + 1];
                    }
                    else
                    {
                        GameState.signs[signIterator] = null;
                    }
                }
            }

            if (signIndex == -1)
            {
                InterfaceUtil.InitialiseSign(GameState.inSystem, GameState.inEntity, x, z);
            }
            else
            {
                GameState.signCount--;
            }
        }

        /// <summary>
        /// Shows info for the air tile, falling back to the ground tile when the air is 0 or 15.
        /// </summary>
        private void GetTileInfo(Entity entity, int x, int z)
        {
            beeper.BeepMessage();
            byte tile = entity.GetAir(x, z);
            if (tile == 0 || tile == 15)
            {
                GameState.showInfoForTile = entity.GetGround(x, z);
            }
            else
            {
                GameState.showInfoForTile = tile;
            }
        }

        /// <summary>
        /// Removes whatever is on the player's tile and refunds materials. Side effects run in this
        /// order: tile 205 penalties, the explosion and station damage check, rating changes from
        /// the air tile, then TileUtil.Destroy, whose returned tile decides the refund.
        /// </summary>
        private void Deconstruct(System system, Entity entity, int playerTileX, int playerTileZ)
        {
            // When shipComponents[3] is set, deconstruction stops with a warning. Collect and
            // BeamUp check the same flag, while Mine doubles its duration instead.
            if (GameState.shipComponents[3])
            {
                beeper.BeepError();
                ProgramUtil.Warn(ProgramState.language.GetText("damagedTelepopperUse"));
                return;
            }

            beeper.BeepAcknowledge();
            // The same editable column range as Build and BuildPlan: the flip-side half on
            // flippable entities, otherwise the first half.
            int editableFrom = 0, editableTo = entity.GetEditableWidth();
            if (entity.CanFlip() && GameState.flipSide)
            {
                editableFrom = entity.GetEditableWidth();
                editableTo = entity.GetWidth();
            }

            if (playerTileX >= editableFrom && playerTileX < editableTo && playerTileZ >= 0 && playerTileZ < entity.GetEditableDepth())
            {
                // Tile 205 on either layer adds the prime-directive fine and takes 150 from rating
                // 0. The transmission is sent only when it is not already the current one, so
                // repeated deconstruction does not send it again.
                if (entity.GetGroundRaw(playerTileX, playerTileZ) == 205 || entity.GetAirRaw(playerTileX, playerTileZ) == 205)
                {
                    Transmission transmission = TransmissionUtil.GetCurrent();
                    if (transmission == null || !transmission.text.Equals(ProgramState.language.GetText("primeDirective1")))
                    {
                        TransmissionUtil.Send(GameState.doggos ? Constant.DOGGO_PORTRAIT : Constant.COOKIE_CUTTER_PORTRAIT, GameState.inSystem, GameState.inEntity, ProgramState.language.GetText("primeDirective1"));
                    }

                    GameState.headline = ProgramState.language.GetText(GameState.doggos ? "eventHiveDestroyDoggo" : "eventHiveDestroyCatto") + entity.name;
                    GameState.fine += Constant.PRIME_DIRECTIVE_BREACH_FINE;
                    EntityUtil.ModifyRating(entity, 0, -150);
                }

                // The explosion and the station damage check happen only when a tile is present on
                // either layer; an empty tile still goes through Destroy below.
                if (entity.GetGroundRaw(playerTileX, playerTileZ) != 0 || entity.GetAirRaw(playerTileX, playerTileZ) != 0)
                {
                    ParticleUtil.Explode(GameState.transientPlayerTileX, GameState.transientPlayerTileZ, 4);
                    this.CheckForSpaceStationDamage(system, entity);
                }

                // Ratings are read from the air tile before Destroy clears it; stations are
                // excluded.
                if (entity.type != EntityType.StationType)
                {
                    this.CheckTileDestroyedRatings(entity, entity.GetAirRaw(playerTileX, playerTileZ));
                }

                // Destroy returns the removed tile. The refund is looked up first among the build
                // templates and then among the destroy templates, taking the first entry with a
                // matching tile.
                byte tile = TileUtil.Destroy(entity, playerTileX, playerTileZ);
                BuildTemplate buildTemplate = null;
                foreach (BuildTemplate template in Constant.BUILD_MENU)
                {
                    if (template != null && template.tile == tile)
                    {
                        buildTemplate = template;
                        break;
                    }
                }

                if (buildTemplate == null)
                {
                    foreach (BuildTemplate destroyTemplate in Constant.DESTROY_TEMPLATES)
                    {
                        if (destroyTemplate != null && destroyTemplate.tile == tile)
                        {
                            buildTemplate = destroyTemplate;
                            break;
                        }
                    }
                }

                string receivedText = ProgramState.language.GetText("received");
                // Without a template, cargo tiles other than 97 refund one unit and tile 235 is
                // salvaged; any other tile gives nothing.
                if (buildTemplate == null)
                {
                    if (TileUtil.IsCargo(tile) && tile != 97)
                    {
                        InventoryUtil.Give(tile);
                        // Consecutive pickups of the same tile merge into one running message. If
                        // the current message starts with the received text minus its last three
                        // characters, and the last resource matches, the count goes up; otherwise
                        // it restarts at 1. Deconstructing three of the same cargo tile in a row
                        // shows x1, x2, then x3.
                        if (ProgramState.message != null && ProgramState.message.StartsWith(receivedText.Substring(0, receivedText.Length - 3)) && ProgramState.lastMessageResource == tile)
                        {
                            ProgramState.messageQuantity++;
                        }
                        else
                        {
                            // lastMessageResource is zeroed here and then set just below, so it
                            // always ends up as this tile.
                            ProgramState.lastMessageResource = 0;
                            ProgramState.messageQuantity = 1;
                        }

                        ProgramState.lastMessageResource = tile;
                        ProgramUtil.Message(ProgramState.language.GetText("received", ProgramState.language.GetTileName(tile) + " (x" + ProgramState.messageQuantity + ")"));
                    }
                    else if (tile == 235)
                    {
                        this.SalvageCrashedShip(system, entity);
                    }
                }
                else
                {
                    // A template refund gives each listed resource in full and puts each one on
                    // its own line after a <br/> break.
                    string pluralTileNames = "";
                    for (int i = 0; i < buildTemplate.resources.GetLength(0); i++)
                    {
                        byte tileId = buildTemplate.resources[i, 0];
                        short quantity = buildTemplate.resources[i, 1];
                        InventoryUtil.Give(tileId, quantity);
                        pluralTileNames += "<br/>" + ProgramState.language.GetTileName(tileId) + " (x" + quantity + ")";
                    }

                    ProgramUtil.Message(ProgramState.language.GetText("received", pluralTileNames));
                }
            }
        }

        /// <summary>
        /// Gives 2 to 9 units of tile 49 (2 plus Next(8), which is 0 to 7). The amount is added to
        /// the running count when the last message resource is also 49. A generated crash log is
        /// then sent with a random portrait byte from 0 to 30.
        /// </summary>
        private void SalvageCrashedShip(System system, Entity entity)
        {
            short quantity = (short) (2 + random.Next(8));
            byte tile = 49;
            InventoryUtil.Give(tile, quantity);
            if (tile == ProgramState.lastMessageResource)
            {
                ProgramState.messageQuantity += quantity;
            }
            else
            {
                ProgramState.lastMessageResource = 0;
                ProgramState.messageQuantity = quantity;
            }

            ProgramState.lastMessageResource = tile;
            ProgramUtil.Message(ProgramState.language.GetText("received", ProgramState.language.GetTileName(tile) + " (x" + ProgramState.messageQuantity + ")"));
            TransmissionUtil.Send((byte) random.Next(31), LanguageUtil.GenerateCrashLog(system, entity));
        }

        /// <summary>
        /// Starts the mining animation rather than mining at once: mineTick is set here and
        /// ProcessMiningTimer gives the resource later. Mining starts only on non-station entities
        /// whose ground tile is minable or extractable.
        /// </summary>
        private void Mine(Entity entity)
        {
            if (entity.type != EntityType.StationType && TileUtil.IsMinableOrExtractable(GameState.transientGroundTile))
            {
                // With shipComponents[3] set, mineTick is 40 instead of 20; at one tick per 100 ms
                // that is about 4 seconds instead of 2.
                if (GameState.shipComponents[3])
                {
                    ProgramUtil.Warn(ProgramState.language.GetText("telepopperMiningDoubled"));
                    GameState.mineTick = 40;
                    return;
                }

                GameState.mineTick = 20;
            }
        }

        /// <summary>
        /// Harvests a connected patch on rocks, gas giants, moons, planets and comets. The air tile
        /// must be impassable and stand on ground 109. A flood fill from (x, z) then counts
        /// matching tiles into transientResourceCount, and that count is the amount given.
        /// </summary>
        private void Collect(Entity entity, int x, int z)
        {
            if (entity.type == EntityType.RocksType || entity.type == EntityType.GasGiantType || entity.type == EntityType.MoonType || entity.type == EntityType.PlanetType || entity.type == EntityType.CometType)
            {
                if (GameState.shipComponents[3])
                {
                    beeper.BeepError();
                    ProgramUtil.Warn(ProgramState.language.GetText("damagedMisuseTelepopper"));
                    return;
                }

                byte tile = entity.GetAirRaw(x, z);
                // Passable air, or any ground other than 109, is rejected with a warning.
                if (TileUtil.IsPassable(tile) || entity.GetGroundRaw(x, z) != 109)
                {
                    beeper.BeepError();
                    ProgramUtil.Warn(ProgramState.language.GetText("warnHarvest"));
                }
                else
                {
                    // The flood fill state is reset and the count zeroed first, so the search
                    // counts from nothing.
                    FloodFillUtil.Reset();
                    GameState.transientResourceCount = 0;
                    FloodFillUtil.SearchYardForResource(entity, x, z, tile, entity.GetClearTile());
                    beeper.BeepAcknowledge();
                    ProgramUtil.Message(ProgramState.language.GetText("pickedUp", ProgramState.language.GetTileName(tile), GameState.transientResourceCount));
                    InventoryUtil.Give(tile, GameState.transientResourceCount);
                    // Sets the running message state to this pickup's tile and count, which later
                    // pickups compare against.
                    ProgramState.lastMessageResource = tile;
                    ProgramState.messageQuantity = GameState.transientResourceCount;
                }
            }
        }

        /// <summary>
        /// Priority order: docking wins over any tile; then tile 126 on either layer opens the
        /// petroop pump (4); then air tile 211, the terraformer tile 215, funnel tiles 216 and 217,
        /// and the ship factory tile. These branches must match the conditions that enabled
        /// ACTION_INTERFACE.
        /// </summary>
        private void InterfaceWith(System system, Entity entity)
        {
            if (EntityUtil.CanDockAt(entity))
            {
                this.Dock();
            }
            else if (GameState.transientGroundTile == 126 || GameState.transientAirTile == 126)
            {
                GameState.userInterface = 4;
            }
            else if (GameState.transientAirTile == 211)
            {
                // Tile 211 starts cutscene 1 in program mode 6, clears the air at the fixed
                // position (32, 16) rather than at the player's tile, gives item 238, and turns
                // system types 1 and 17 into type 2.
                ProgramState.mode = 6;
                GameState.cutsceneIndex = 1;
                GameState.cutsceneFrame = GameState.cutsceneSlide = 0;
                entity.SetAir(32, 16, 0);
                InventoryUtil.Give(238);
                if (system.type == 1 || system.type == 17)
                {
                    system.type = 2;
                }
            }
            else if (GameState.transientAirTile == 215)
            {
                GameState.userInterface = 1;
            }
            else if (GameState.transientAirTile == 216 || GameState.transientAirTile == 217)
            {
                // The funnel's aim starts at the player's own system and entity; firing at that
                // same pair is refused later.
                GameState.energyFunnelAimSystem = GameState.inSystem;
                GameState.energyFunnelAimEntity = GameState.inEntity;
                GameState.userInterface = 2;
            }
            else if (GameState.transientAirTile == Constant.TILE_PL_SYSTEM)
            {
                GameState.userInterface = 3;
                GameState.currentMenu = Constant.SHIP_FACTORY_MENU;
            }
        }

        /// <summary>
        /// Swaps each of seven tile pairs in both directions (105 and 89, 106 and 90, 107 and 91,
        /// 108 and 92, 112 and 88, 113 and 87, 117 and 86). Any other tile is left as it is, but
        /// the active-tile list is still marked dirty.
        /// </summary>
        private void ToggleTile(Entity entity, int x, int z)
        {
            byte tile = entity.GetAir(x, z);
            switch (tile)
            {
                case 105:
                    entity.SetAir(x, z, 89);
                    break;
                case 106:
                    entity.SetAir(x, z, 90);
                    break;
                case 107:
                    entity.SetAir(x, z, 91);
                    break;
                case 108:
                    entity.SetAir(x, z, 92);
                    break;
                case 112:
                    entity.SetAir(x, z, 88);
                    break;
                case 113:
                    entity.SetAir(x, z, 87);
                    break;
                case 117:
                    entity.SetAir(x, z, 86);
                    break;
                case 89:
                    entity.SetAir(x, z, 105);
                    break;
                case 90:
                    entity.SetAir(x, z, 106);
                    break;
                case 91:
                    entity.SetAir(x, z, 107);
                    break;
                case 92:
                    entity.SetAir(x, z, 108);
                    break;
                case 88:
                    entity.SetAir(x, z, 112);
                    break;
                case 87:
                    entity.SetAir(x, z, 113);
                    break;
                case 86:
                    entity.SetAir(x, z, 117);
                    break;
            }

            GameState.activeTilesDirty = true;
        }

        private void ToggleBuildMenu()
        {
            GameState.buildMenuOpen = !GameState.buildMenuOpen;
            if (GameState.buildMenuOpen)
            {
                beeper.BeepAcknowledge();
            }
            else
            {
                beeper.BeepMessage();
            }
        }

        /// <summary>
        /// The build choice wraps at both ends of Constant.BUILD_MENU: up from 0 goes to the last
        /// index, and down from the last index goes to 0.
        /// </summary>
        private void ProcessCursorControls()
        {
            switch (Sdars.GetAction(Sdars.CTRL_VERTICAL_MENU))
            {
                case Sdars.ACTION_CTRL_CURSOR_UP:
                    beeper.BeepMessage();
                    if (GameState.buildChoice > 0)
                    {
                        GameState.buildChoice--;
                    }
                    else
                    {
                        GameState.buildChoice = (byte) (Constant.BUILD_MENU.Length - 1);
                    }

                    break;
                case Sdars.ACTION_CTRL_CURSOR_DOWN:
                    beeper.BeepMessage();
                    if (GameState.buildChoice < Constant.BUILD_MENU.Length - 1)
                    {
                        GameState.buildChoice++;
                    }
                    else
                    {
                        GameState.buildChoice = 0;
                    }

                    break;
            }
        }

        /// <summary>
        /// Builds the selected template at the player's tile after checks in this order: inside the
        /// active editable half, enough of every resource (waived in unlimited mode), suitable
        /// ground and clear air, then ActionUtil.CanPerform(20). Each failing check beeps an error
        /// and shows its own warning, except the last, which uses FlagCannotPerform.
        /// </summary>
        private void Build(Entity entity, int playerTileX, int playerTileZ)
        {
            int editableFrom = 0, editableTo = entity.GetEditableWidth();
            if (entity.CanFlip() && GameState.flipSide)
            {
                editableFrom = entity.GetEditableWidth();
                editableTo = entity.GetWidth();
            }

            if (playerTileX >= editableFrom && playerTileX < editableTo && playerTileZ >= 0 && playerTileZ < entity.GetEditableDepth())
            {
                BuildTemplate buildTemplate = Constant.BUILD_MENU[GameState.buildChoice];
                bool hasResources = true;
                // resources is a two-column table of tile id and quantity; the scan stops at the
                // first row whose inventory amount is below the required quantity.
                for (int i = 0; i < buildTemplate.resources.GetLength(0); i++)
                {
                    if (InventoryUtil.GetAmount(buildTemplate.resources[i, 0]) < buildTemplate.resources[i, 1])
                    {
                        hasResources = false;
                        break;
                    }
                }

                if (hasResources || GameState.unlimitedMode)
                {
                    bool canPlaceBuild;
                    // Tile 105 needs minable ground and tile 106 can go anywhere. Other tiles need
                    // ground 98 or 99, except that on rocks and gas giants a tile that does not
                    // need ground may also go on ground 0.
                    if (buildTemplate.tile == 105)
                    {
                        canPlaceBuild = TileUtil.IsMinable(GameState.transientGroundTile);
                    }
                    else if (buildTemplate.tile == 106)
                    {
                        canPlaceBuild = true;
                    }
                    else
                    {
                        canPlaceBuild = entity.type == EntityType.RocksType || entity.type == EntityType.GasGiantType
                                                                          ? TileUtil.NeedsGround(buildTemplate.tile) ? GameState.transientGroundTile == 98 || GameState.transientGroundTile == 99
                                                                                            : GameState.transientGroundTile == 0 || GameState.transientGroundTile == 98 || GameState.transientGroundTile == 99
                                                                          : GameState.transientGroundTile == 98 || GameState.transientGroundTile == 99;
                    }

                    // Every build also needs passable air that is not 218. BlockArea fills
                    // superstructure footprints with 218, so finished superstructures cannot be
                    // built over.
                    canPlaceBuild &= TileUtil.IsPassable(GameState.transientAirTile);
                    canPlaceBuild &= GameState.transientAirTile != 218;

                    if (canPlaceBuild)
                    {
                        if (ActionUtil.CanPerform(20))
                        {
                            beeper.BeepAcknowledge();
                            // An air tile of 239 is destroyed first so the template replaces it.
                            if (entity.GetAir(playerTileX, playerTileZ) == 239)
                            {
                                TileUtil.Destroy(entity, playerTileX, playerTileZ);
                            }

                            this.BuildTemplate(entity, playerTileX, playerTileZ, buildTemplate);
                        }
                        else
                        {
                            ActionUtil.FlagCannotPerform(beeper);
                        }
                    }
                    else
                    {
                        beeper.BeepError();
                        ProgramUtil.Warn(ProgramState.language.GetText("warnBuildNotClear"));
                    }
                }
                else
                {
                    beeper.BeepError();
                    ProgramUtil.Warn(ProgramState.language.GetText("warnBuildInsufficient"));
                }
            }
            else
            {
                beeper.BeepError();
                ProgramUtil.Warn(ProgramState.language.GetText("warnBuildInvalid"));
            }
        }

        /// <summary>
        /// Places Constant.PLAN_BUILD_TEMPLATE without any resource or action check; the air must
        /// be passable and be neither 17 nor 218.
        /// </summary>
        private void BuildPlan(Entity entity, int playerTileX, int playerTileZ)
        {
            int editableFrom = 0, editableTo = entity.GetEditableWidth();
            if (entity.CanFlip() && GameState.flipSide)
            {
                editableFrom = entity.GetEditableWidth();
                editableTo = entity.GetWidth();
            }

            if (playerTileX >= editableFrom && playerTileX < editableTo && playerTileZ >= 0 && playerTileZ < entity.GetEditableDepth())
            {
                BuildTemplate buildTemplate = Constant.PLAN_BUILD_TEMPLATE;
                bool canPlaceBuild = GameState.transientAirTile != 17 && TileUtil.IsPassable(GameState.transientAirTile) && GameState.transientAirTile != 218;
                if (canPlaceBuild)
                {
                    beeper.BeepAcknowledge();
                    this.BuildTemplate(entity, playerTileX, playerTileZ, buildTemplate);
                }
                else
                {
                    beeper.BeepError();
                    ProgramUtil.Warn(ProgramState.language.GetText("warnBuildNotClear"));
                }
            }
            else
            {
                beeper.BeepError();
                ProgramUtil.Warn(ProgramState.language.GetText("warnBuildInvalid"));
            }
        }

        /// <summary>
        /// Shared placement step for Build and BuildPlan: adds the tile, applies its rating
        /// changes, takes the resources unless in unlimited mode, reports the build, tries bird
        /// spawns around it, and marks active tiles dirty when the tile type is active. Build
        /// checks resources before calling this; BuildPlan does no resource check of its own.
        /// </summary>
        private void BuildTemplate(Entity entity, int x, int z, BuildTemplate buildTemplate)
        {
            byte buildTile = buildTemplate.tile;
            TileUtil.Add(entity, x, z, buildTile);
            if (buildTile == 125)
            {
                // Tile 125 marks the entity as having a crystal.
                entity.hasCrystal = true;
            }

            this.CheckTileBuiltRatings(entity, buildTile);
            if (!GameState.unlimitedMode)
            {
                for (int i = 0; i < buildTemplate.resources.GetLength(0); i++)
                {
                    InventoryUtil.Take(buildTemplate.resources[i, 0], buildTemplate.resources[i, 1]);
                }
            }

            ProgramUtil.Message(ProgramState.language.GetText("built", ProgramState.language.GetTileName(buildTile)));
            this.SpawnBirds(entity, x, z);
            if (ActiveTileUtil.AirTileTypeIsActive(buildTile))
            {
                GameState.activeTilesDirty = true;
            }
        }

        /// <summary>
        /// Each change here is undone by the matching entry in CheckTileDestroyedRatings: tile 122
        /// adds 15 to rating 0 and 10 to rating 1, tile 123 adds 25 to rating 1, and tile 94 adds 5
        /// to rating 1.
        /// </summary>
        private void CheckTileBuiltRatings(Entity entity, byte tile)
        {
            switch (tile)
            {
                case 122:
                    EntityUtil.ModifyRating(entity, 0, 15);
                    EntityUtil.ModifyRating(entity, 1, 10);
                    break;
                case 123:
                    EntityUtil.ModifyRating(entity, 1, 25);
                    break;
                case 94:
                    EntityUtil.ModifyRating(entity, 1, 5);
                    break;
            }
        }

        /// <summary>
        /// Mirror of CheckTileBuiltRatings with negated amounts; Deconstruct calls it with the air
        /// tile before Destroy removes it.
        /// </summary>
        private void CheckTileDestroyedRatings(Entity entity, byte tile)
        {
            switch (tile)
            {
                case 122:
                    EntityUtil.ModifyRating(entity, 0, -15);
                    EntityUtil.ModifyRating(entity, 1, -10);
                    break;
                case 123:
                    EntityUtil.ModifyRating(entity, 1, -25);
                    break;
                case 94:
                    EntityUtil.ModifyRating(entity, 1, -5);
                    break;
            }
        }

        /// <summary>
        /// Picks up what is on the player's tile, trying branches in a fixed order: collectible air
        /// tiles, tile 235 (handled as deconstruction), ordinary cargo, ground 100 and 101, then
        /// air tiles 116, 120, 156 and 160. If none applies it only beeps an error.
        /// </summary>
        private void BeamUp(System system, Entity entity, int playerTileX, int playerTileZ)
        {
            if (GameState.shipComponents[3])
            {
                beeper.BeepError();
                ProgramUtil.Warn(ProgramState.language.GetText("damagedMisuseTelepopper"));
                return;
            }

            string receivedText = ProgramState.language.GetText("received");
            // Collectibles are air tiles at or above Constant.EXT_TYPE_COLLECTIBLE_DEFAULT. They
            // go into GameState.collectibles rather than the inventory, and the air tile is set to
            // the entity's clear tile.
            if (GameState.transientAirTile >= Constant.EXT_TYPE_COLLECTIBLE_DEFAULT)
            {
                beeper.BeepAcknowledge();
                AttributeUtil.Add(GameState.collectibles, GameState.transientAirTile);
                GameUtil.CheckCollectibles();
                ProgramUtil.Message(ProgramState.language.GetText("collectedCollectible", ProgramState.language.GetTileName(GameState.transientAirTile)));
                GameState.headline = ProgramState.language.GetText("eventCollectible") + entity.name;
                entity.SetAirRaw(playerTileX, playerTileZ, entity.GetClearTile());
            }
            else if (GameState.transientAirTile == 235)
            {
                this.Deconstruct(system, entity, playerTileX, playerTileZ);
            }
            else if (TileUtil.IsCargo(GameState.transientAirTile) && (GameState.transientAirTile != 97 || (GameState.transientAirTile == 97 && GameState.transientGroundTile != 192)) && InventoryUtil.CanAdd(GameState.transientAirTile))
            {
                beeper.BeepAcknowledge();
                byte tile = GameState.transientAirTile;
                InventoryUtil.Give(tile);
                if (ProgramState.message != null && ProgramState.message.StartsWith(receivedText.Substring(0, receivedText.Length - 3)) && ProgramState.lastMessageResource == tile)
                {
                    ProgramState.messageQuantity++;
                }
                else
                {
                    ProgramState.lastMessageResource = 0;
                    ProgramState.messageQuantity = 1;
                }

                ProgramState.lastMessageResource = tile;
                ProgramUtil.Message(ProgramState.language.GetText("received", ProgramState.language.GetTileName(tile) + " (x" + ProgramState.messageQuantity + ")"));
                entity.SetAirRaw(playerTileX, playerTileZ, entity.GetClearTile());
            }
            else if (GameState.transientGroundTile == 100 && InventoryUtil.CanAdd(96))
            {
                beeper.BeepAcknowledge();
                byte tile = 96;
                InventoryUtil.Give(tile, 1);
                if (ProgramState.message != null && ProgramState.message.StartsWith(receivedText.Substring(0, receivedText.Length - 3)) && ProgramState.lastMessageResource == tile)
                {
                    ProgramState.messageQuantity++;
                }
                else
                {
                    ProgramState.lastMessageResource = 0;
                    ProgramState.messageQuantity = 1;
                }

                ProgramState.lastMessageResource = tile;
                ProgramUtil.Message(ProgramState.language.GetText("received", ProgramState.language.GetTileName(tile) + " (x" + ProgramState.messageQuantity + ")"));
                if (entity.type != EntityType.PlanetType)
                {
                    entity.SetGroundRaw(playerTileX, playerTileZ, 98);
                }
                else
                {
                    entity.SetGroundRaw(playerTileX, playerTileZ, 99);
                }
            }
            else if (GameState.transientGroundTile == 101 && InventoryUtil.CanAdd(96))
            {
                beeper.BeepAcknowledge();
                byte tile = 96;
                InventoryUtil.Give(tile, 2);
                if (ProgramState.message != null && ProgramState.message.StartsWith(receivedText.Substring(0, receivedText.Length - 3)) && ProgramState.lastMessageResource == tile)
                {
                    // The running count rises by 2 to match the two units given.
                    ProgramState.messageQuantity += 2;
                }
                else
                {
                    ProgramState.lastMessageResource = 0;
                    ProgramState.messageQuantity = 2;
                }

                ProgramState.lastMessageResource = tile;
                ProgramUtil.Message(ProgramState.language.GetText("received", ProgramState.language.GetTileName(tile) + " (x" + ProgramState.messageQuantity + ")"));
                entity.SetGroundRaw(playerTileX, playerTileZ, 100);
            }
            else if (GameState.transientAirTile == 116 && InventoryUtil.CanAdd(18))
            {
                beeper.BeepAcknowledge();
                InventoryUtil.Give(18);
                string pluralTileNames = "<br/>" + ProgramState.language.GetTileName(18) + " (x1)";
                // Next(5) returns 0 to 4, so the bonus item comes one time in five. In each of
                // these four branches the air tile is then replaced by the tile id one below it
                // (116 to 115, 120 to 119, 156 to 155, 160 to 159).
                if (random.Next(5) == 0)
                {
                    InventoryUtil.Give(114);
                    pluralTileNames += "<br/>" + ProgramState.language.GetTileName(114) + " (x1)";
                }

                ProgramUtil.Message(ProgramState.language.GetText("received", pluralTileNames));
                entity.SetAirRaw(playerTileX, playerTileZ, 115);
            }
            else if (GameState.transientAirTile == 120 && InventoryUtil.CanAdd(129))
            {
                beeper.BeepAcknowledge();
                InventoryUtil.Give(129);
                string pluralTileNames = "<br/>" + ProgramState.language.GetTileName(129) + " (x1)";
                if (random.Next(5) == 0)
                {
                    InventoryUtil.Give(118);
                    pluralTileNames += "<br/>" + ProgramState.language.GetTileName(118) + " (x1)";
                }

                ProgramUtil.Message(ProgramState.language.GetText("received", pluralTileNames));
                entity.SetAirRaw(playerTileX, playerTileZ, 119);
            }
            else if (GameState.transientAirTile == 156 && InventoryUtil.CanAdd(19))
            {
                beeper.BeepAcknowledge();
                InventoryUtil.Give(19);
                string pluralTileNames = "<br/>" + ProgramState.language.GetTileName(19) + " (x1)";
                if (random.Next(5) == 0)
                {
                    InventoryUtil.Give(154);
                    pluralTileNames += "<br/>" + ProgramState.language.GetTileName(154) + " (x1)";
                }

                ProgramUtil.Message(ProgramState.language.GetText("received", pluralTileNames));
                entity.SetAirRaw(playerTileX, playerTileZ, 155);
            }
            else if (GameState.transientAirTile == 160 && InventoryUtil.CanAdd(21))
            {
                beeper.BeepAcknowledge();
                InventoryUtil.Give(21);
                string pluralTileNames = "<br/>" + ProgramState.language.GetTileName(21) + " (x1)";
                if (random.Next(5) == 0)
                {
                    InventoryUtil.Give(158);
                    pluralTileNames += "<br/>" + ProgramState.language.GetTileName(158) + " (x1)";
                }

                ProgramUtil.Message(ProgramState.language.GetText("received", pluralTileNames));
                entity.SetAirRaw(playerTileX, playerTileZ, 159);
            }
            else
            {
                beeper.BeepError();
            }
        }

        /// <summary>
        /// Switches to the 3D interior with the player at (28, 32) facing direction 2, and clears
        /// both waypoint fields. keyLock is set, which makes the tile menu and interfaces in this
        /// class ignore input while it stays set.
        /// </summary>
        private void Dock()
        {
            beeper.BeepAcknowledge();
            InteriorUtil.SetUp3DInterior();
            GameState.player3dX = 28;
            GameState.player3dZ = 32;
            GameState.player3dDirection = 2;
            InteriorUtil.UpdateCamera();
            GameState.moveToWaypoint = GameState.seekingWaypoint = -1;
            GameUtil.Transition(GameState.zoom, 1, 5);
            ProgramState.keyLock = true;
        }

        /// <summary>
        /// Sells one unit of petroop for 250 minus half the entity's science rating, using integer
        /// division; a science rating of 101 gives 250 - 50 = 200 chits. Unlimited mode skips the
        /// charge but still adds the unit and reports the price.
        /// </summary>
        private void Refuel(Entity entity)
        {
            int saleChits = 250 - entity.ratingScience / 2;
            if (GameState.chits >= saleChits || GameState.unlimitedMode)
            {
                beeper.BeepAcknowledge();
                if (!GameState.unlimitedMode)
                {
                    GameState.chits -= saleChits;
                }

                GameState.petroop++;
                ProgramUtil.Message(ProgramState.language.GetText("fuelPumpSuccess", saleChits));
            }
            else
            {
                beeper.BeepError();
                ProgramUtil.Warn(ProgramState.language.GetText("fuelPumpWarning", saleChits));
            }
        }

        /// <summary>
        /// Leaves the entity for the system view. It remembers the current system and entity,
        /// places the system position at the entity's coordinates with a small random drift, clears
        /// the tile cache and the build menu, and cancels any running funnel beam.
        /// </summary>
        private void ZoomOut(Entity entity)
        {
            GameState.lastSystem = GameState.inSystem;
            GameState.lastEntity = GameState.inEntity;
            GameState.systemRealX = GameState.systemPosX = entity.x;
            GameState.systemRealZ = GameState.systemPosZ = entity.z;
            // Next(-10, 10) returns -10 to 9, so each velocity component lies between -0.5 and
            // 0.45 in steps of 0.05.
            GameState.systemVelocityX = random.Next(-10, 10) * 0.05f;
            GameState.systemVelocityZ = random.Next(-10, 10) * 0.05f;
            // The cache is cleared so no stale tile is read as the player's tile after leaving.
            GameState.transientAirTile = GameState.transientGroundTileWest = GameState.transientGroundTileSouth = GameState.transientGroundTileEast = GameState.transientGroundTileNorth = GameState.transientGroundTile = GameState.transientReflectionTile = 0;
            GameUtil.Transition(100, GameState.perspective);
            GameState.energyFunnelFired = 0;
            GameState.buildMenuOpen = false;
            entity.UpdateClearTile();

            // Zooming out from either Grog body at the funnel-discovery story point sends the
            // follow-up transmission and moves the story on.
            if (GameState.storyPoint == StoryConstant.DISCOVERED_GROG_ENERGY_FUNNELS)
            {
                if (entity.name.Equals("Grog α") || entity.name.Equals("Grog ß"))
                {
                    TransmissionUtil.Send(GameState.doggos ? Constant.DOGGO_PORTRAIT : Constant.COOKIE_CUTTER_PORTRAIT, ProgramState.language.GetText("grogEnergyFunnels2"));
                    GameState.storyPoint = StoryConstant.DEALING_WITH_GROG;
                }
            }
        }

        /// <summary>
        /// Back returns to the main interface, and left or right cycle the entity's subType within
        /// fixed groups of four. On planets the groups are 0 to 3, 5 to 8 and 10 to 13, so right
        /// from 3 wraps to 0 and left from 10 wraps to 13; other entity types cycle 0 to 3 only. A
        /// subType outside these groups is left unchanged.
        /// </summary>
        private void ProcessTerraformerInterface(Entity entity)
        {
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                if (Sdars.GetAction(Sdars.TERRAFORMER_MENU) == Sdars.ACTION_BACK)
                {
                    beeper.BeepMessage();
                    GameState.userInterface = 0;
                }

                int action = Sdars.GetAction(Sdars.HORIZONTAL_MENU);
                if (action == Sdars.ACTION_CURSOR_LEFT)
                {
                    beeper.BeepMessage();
                    if (entity.type == EntityType.PlanetType)
                    {
                        switch (entity.subType)
                        {
                            case 0:
                                entity.subType = 3;
                                break;
                            case 1:
                                entity.subType = 0;
                                break;
                            case 2:
                                entity.subType = 1;
                                break;
                            case 3:
                                entity.subType = 2;
                                break;
                            case 5:
                                entity.subType = 8;
                                break;
                            case 6:
                                entity.subType = 5;
                                break;
                            case 7:
                                entity.subType = 6;
                                break;
                            case 8:
                                entity.subType = 7;
                                break;
                            case 10:
                                entity.subType = 13;
                                break;
                            case 11:
                                entity.subType = 10;
                                break;
                            case 12:
                                entity.subType = 11;
                                break;
                            case 13:
                                entity.subType = 12;
                                break;
                        }
                    }
                    else
                    {
                        switch (entity.subType)
                        {
                            case 0:
                                entity.subType = 3;
                                break;
                            case 1:
                                entity.subType = 0;
                                break;
                            case 2:
                                entity.subType = 1;
                                break;
                            case 3:
                                entity.subType = 2;
                                break;
                        }
                    }
                }
                else if (action == Sdars.ACTION_CURSOR_RIGHT)
                {
                    beeper.BeepMessage();
                    if (entity.type == EntityType.PlanetType)
                    {
                        switch (entity.subType)
                        {
                            case 0:
                                entity.subType = 1;
                                break;
                            case 1:
                                entity.subType = 2;
                                break;
                            case 2:
                                entity.subType = 3;
                                break;
                            case 3:
                                entity.subType = 0;
                                break;
                            case 5:
                                entity.subType = 6;
                                break;
                            case 6:
                                entity.subType = 7;
                                break;
                            case 7:
                                entity.subType = 8;
                                break;
                            case 8:
                                entity.subType = 5;
                                break;
                            case 10:
                                entity.subType = 11;
                                break;
                            case 11:
                                entity.subType = 12;
                                break;
                            case 12:
                                entity.subType = 13;
                                break;
                            case 13:
                                entity.subType = 10;
                                break;
                        }
                    }
                    else
                    {
                        switch (entity.subType)
                        {
                            case 0:
                                entity.subType = 1;
                                break;
                            case 1:
                                entity.subType = 2;
                                break;
                            case 2:
                                entity.subType = 3;
                                break;
                            case 3:
                                entity.subType = 0;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the funnel screen from the air tile under the player. Charging turns 216 into
        /// 217 and firing turns it back, so 216 leads to the uncharged menu and 217 to aiming.
        /// </summary>
        private void ProcessEnergyFunnelInterface(System system, Entity entity, int playerTileX, int playerTileZ)
        {
            if (GameState.transientAirTile == 216)
            {
                this.ProcessGeneralEnergyFunnel(system, entity, playerTileX, playerTileZ);
            }

            if (GameState.transientAirTile == 217)
            {
                this.ProcessAimingEnergyFunnel(entity, playerTileX, playerTileZ);
            }
        }

        /// <summary>
        /// Charge is offered when the science rating is at least 250, or in unlimited mode, and
        /// SystemUtil.HasSun reports a sun. Charging plays cutscene 2, downgrades the system, turns
        /// the tile into 217 and flags the entity as holding a charged funnel.
        /// </summary>
        private void ProcessGeneralEnergyFunnel(System system, Entity entity, int playerTileX, int playerTileZ)
        {
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                Sdars.availableActions[Sdars.ACTION_CHARGE] = (entity.ratingScience >= 250 || GameState.unlimitedMode) && SystemUtil.HasSun(system);
                int action = Sdars.GetAction(Sdars.ENERGY_FUNNEL_UNCHARGED_MENU);
                if (action == Sdars.ACTION_BACK)
                {
                    beeper.BeepMessage();
                    GameState.userInterface = 0;
                }
                else if (action == Sdars.ACTION_CHARGE)
                {
                    beeper.BeepAcknowledge();
                    ProgramState.mode = 6;
                    GameState.cutsceneIndex = 2;
                    GameState.cutsceneFrame = GameState.cutsceneSlide = 0;
                    system.Downgrade();
                    entity.SetAirRaw(playerTileX, playerTileZ, 217);
                    entity.hasChargedEnergyFunnel = true;
                }
            }
        }

        /// <summary>
        /// Aiming has two zoom levels: the cosmos level picks a system, and the system level picks
        /// an entity within it.
        /// </summary>
        private void ProcessAimingEnergyFunnel(Entity entity, int playerTileX, int playerTileZ)
        {
            System aimedSystem = GameState.systems[GameState.energyFunnelAimSystem];
            if (GameState.energyFunnelZoomedIn)
            {
                this.ProcessAimingEnergyFunnelAtSystemLevel(aimedSystem, entity, playerTileX, playerTileZ);
            }
            else
            {
                this.ProcessAimingEnergyFunnelAtCosmosLevel(aimedSystem);
            }
        }

        /// <summary>
        /// Firing is offered only when the aimed slot holds an entity. Slots emptied by earlier
        /// shots stay null, so they can be aimed at but not fired on. ACTION_PURGE fires only when
        /// that flag is set and the target is not the player's own system and entity.
        /// </summary>
        private void ProcessAimingEnergyFunnelAtSystemLevel(System system, Entity entity, int playerTileX, int playerTileZ)
        {
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                Sdars.availableActions[Sdars.ACTION_CHARGE] = false;
                // An empty entities array leaves charge disabled instead of indexing into it.
                if (system.entities.Length != 0)
                {
                    Entity aimedEntity = system.entities[GameState.energyFunnelAimEntity];
                    Sdars.availableActions[Sdars.ACTION_CHARGE] = aimedEntity != null;
                }

                int action = Sdars.GetAction(Sdars.ENERGY_FUNNEL_CHARGED_SYSTEM_MENU);
                if (action == Sdars.ACTION_ZOOM_OUT)
                {
                    beeper.BeepMessage();
                    GameState.energyFunnelZoomedIn = false;
                    Sdars.Reset();
                }
                else if (action == Sdars.ACTION_BACK)
                {
                    beeper.BeepMessage();
                    GameState.userInterface = 0;
                }
                else if (action == Sdars.ACTION_PURGE && Sdars.availableActions[Sdars.ACTION_CHARGE])
                {
                    if (GameState.energyFunnelAimSystem == GameState.inSystem && GameState.energyFunnelAimEntity == GameState.inEntity)
                    {
                        ProgramUtil.Warn(ProgramState.language.GetText("energyFunnelSelf"));
                    }
                    else
                    {
                        this.FireEnergyFunnel(system, entity, playerTileX, playerTileZ);
                    }
                }

                action = Sdars.GetAction(Sdars.ENERGY_FUNNEL_CHARGED_SYSTEM_AIM_MENU);
                // The entity cursor wraps through every slot of system.entities, including null
                // ones.
                if (action == Sdars.ACTION_CURSOR_UP)
                {
                    beeper.BeepMessage();
                    if (GameState.energyFunnelAimEntity > 0)
                    {
                        GameState.energyFunnelAimEntity--;
                    }
                    else
                    {
                        GameState.energyFunnelAimEntity = system.entities.Length - 1;
                    }
                }
                else if (action == Sdars.ACTION_CURSOR_DOWN)
                {
                    beeper.BeepMessage();
                    if (GameState.energyFunnelAimEntity < system.entities.Length - 1)
                    {
                        GameState.energyFunnelAimEntity++;
                    }
                    else
                    {
                        GameState.energyFunnelAimEntity = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Each cursor direction reads one index field of the aimed system (n, s, w and e for up,
        /// down, left and right). A move is accepted only when that field is above -1 and indexes a
        /// non-null system, and it resets the entity aim to 0; otherwise it beeps an error.
        /// </summary>
        private void ProcessAimingEnergyFunnelAtCosmosLevel(System aimedSystem)
        {
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                int action = Sdars.GetAction(Sdars.ENERGY_FUNNEL_CHARGED_COSMOS_MENU);
                if (action == Sdars.ACTION_ZOOM_IN)
                {
                    beeper.BeepMessage();
                    GameState.energyFunnelZoomedIn = true;
                    Sdars.Reset();
                }
                else if (action == Sdars.ACTION_SEARCH)
                {
                    beeper.BeepAcknowledge();
                    InterfaceUtil.InitialiseSearchForSystem();
                }
                else if (action == Sdars.ACTION_BACK)
                {
                    beeper.BeepMessage();
                    GameState.userInterface = 0;
                }

                action = Sdars.GetAction(Sdars.ENERGY_FUNNEL_CHARGED_COSMOS_AIM_MENU);
                switch (action)
                {
                    case Sdars.ACTION_CURSOR_UP:
                        if (aimedSystem.n > -1 && GameState.systems[aimedSystem.n] != null)
                        {
                            beeper.BeepMessage();
                            GameState.energyFunnelAimSystem = aimedSystem.n;
                            GameState.energyFunnelAimEntity = 0;
                        }
                        else
                        {
                            beeper.BeepError();
                        }

                        break;
                    case Sdars.ACTION_CURSOR_DOWN:
                        if (aimedSystem.s > -1 && GameState.systems[aimedSystem.s] != null)
                        {
                            beeper.BeepMessage();
                            GameState.energyFunnelAimSystem = aimedSystem.s;
                            GameState.energyFunnelAimEntity = 0;
                        }
                        else
                        {
                            beeper.BeepError();
                        }

                        break;
                    case Sdars.ACTION_CURSOR_LEFT:
                        if (aimedSystem.w > -1 && GameState.systems[aimedSystem.w] != null)
                        {
                            beeper.BeepMessage();
                            GameState.energyFunnelAimSystem = aimedSystem.w;
                            GameState.energyFunnelAimEntity = 0;
                        }
                        else
                        {
                            beeper.BeepError();
                        }

                        break;
                    case Sdars.ACTION_CURSOR_RIGHT:
                        if (aimedSystem.e > -1 && GameState.systems[aimedSystem.e] != null)
                        {
                            beeper.BeepMessage();
                            GameState.energyFunnelAimSystem = aimedSystem.e;
                            GameState.energyFunnelAimEntity = 0;
                        }
                        else
                        {
                            beeper.BeepError();
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Destroys the aimed entity. Certain named entities send a story transmission first, and
        /// the two Grog bodies also change the story point. Moons and planets are replaced by a new
        /// rocks-type debris field at the same distance and angle with a freshly generated map; any
        /// other type just leaves a null slot.
        /// </summary>
        private void FireEnergyFunnel(System system, Entity entity, int playerTileX, int playerTileZ)
        {
            string entityName = system.entities[GameState.energyFunnelAimEntity].name;
            switch (entityName)
            {
                case "Cattus Prime":
                case "Doggus Prime":
                    TransmissionUtil.Send((byte) (GameState.doggos ? 31 : 26), ProgramState.language.GetText("homeworldDestroyed"));
                    break;
                case "Beep bop":
                    TransmissionUtil.Send((byte) (GameState.doggos ? 31 : 26), ProgramState.language.GetText("beeboopsDestroyed"));
                    break;
                case "Lintor Prime":
                    TransmissionUtil.Send((byte) (GameState.doggos ? 31 : 26), ProgramState.language.GetText("lintoriansDestroyed"));
                    break;
                case "Grog α":
                    TransmissionUtil.Send(24, ProgramState.language.GetText("grogADestroyed"));
                    GameState.storyPoint = StoryConstant.GROG_A_DESTROYED;
                    break;
                case "Grog ß":
                    TransmissionUtil.Send(24, ProgramState.language.GetText("grogBDestroyed"));
                    GameState.storyPoint = StoryConstant.GROG_B_DESTROYED;
                    break;
            }

            byte entityType = system.entities[GameState.energyFunnelAimEntity].type;
            if (entityType != EntityType.MoonType && entityType != EntityType.PlanetType)
            {
                system.entities[GameState.energyFunnelAimEntity] = null;
            }
            else
            {
                system.entities[GameState.energyFunnelAimEntity] = new Entity(ProgramState.language.GetText("debrisField"), EntityType.RocksType, 0, system.entities[GameState.energyFunnelAimEntity].distance, system.entities[GameState.energyFunnelAimEntity].angle, 0);
                CosmosGenerator.GenerateRocksMap(system.entities[GameState.energyFunnelAimEntity]);
            }

            entity.SetAirRaw(playerTileX, playerTileZ, 216);
            // energyFunnelFired counts down by one per 100 ms system tick, so 16 lasts about 1.6
            // seconds. energyFunnelDrawToX restarts at 0 and grows by one per 40 ms particle tick,
            // up to 255.
            GameState.energyFunnelFired = 16;
            GameState.energyFunnelFiredPosX = GameState.bodyPosX;
            GameState.energyFunnelFiredPosY = GameState.bodyPosZ;
            GameState.energyFunnelDrawToX = 0;
            GameState.userInterface = 0;
            // The funnel goes back to 216 above, and the player's entity loses 255 from rating 0.
            entity.ModifyRating(0, -255);
            entity.hasChargedEnergyFunnel = false;
        }

        /// <summary>
        /// Runs only while a menu is loaded and no conversation is active. Buy and install both
        /// need a production rating of 250 or unlimited mode; an entry with BuyPrice -1 can only be
        /// installed, and any other entry can only be bought.
        /// </summary>
        private void ProcessShipFactoryInterface(Entity entity)
        {
            if (!ProgramState.typing && !ProgramState.keyLock && GameState.currentMenu != null && GameState.conversation == null)
            {
                if (input.GetAnyKey())
                {
                    GameState.showInfoForTile = -1;
                }

                Sdars.availableActions[Sdars.ACTION_BUY] = (entity.ratingProduction >= 250 || GameState.unlimitedMode) && GameState.currentMenu[GameState.menuChoice].BuyPrice > -1;
                Sdars.availableActions[Sdars.ACTION_INSTALL] = (entity.ratingProduction >= 250 || GameState.unlimitedMode) && GameState.currentMenu[GameState.menuChoice].BuyPrice == -1;

                int action = Sdars.GetAction(Sdars.SHIP_FACTORY_MENU);
                if (action == Sdars.ACTION_BUY)
                {
                    this.CommissionShip();
                }
                else if (action == Sdars.ACTION_INSTALL)
                {
                    if (ActionUtil.CanPerform(5))
                    {
                        this.InstallAddon((byte) GameState.currentMenu[GameState.menuChoice].ItemId);
                    }
                    else
                    {
                        ActionUtil.FlagCannotPerform(beeper);
                    }
                }
                else if (action == Sdars.ACTION_INFO)
                {
                    beeper.BeepMessage();
                    GameState.showInfoForTile = GameState.currentMenu[GameState.menuChoice].ItemId;
                }
                else if (action == Sdars.ACTION_BACK)
                {
                    beeper.BeepMessage();
                    GameState.currentMenu = null;
                    GameState.menuChoice = 0;
                    GameState.userInterface = 0;
                }

                action = Sdars.GetAction(Sdars.VERTICAL_MENU);
                if (action == Sdars.ACTION_CURSOR_UP)
                {
                    beeper.BeepMessage();
                    ShopUtil.MoveShopChoiceUp();
                }
                else if (action == Sdars.ACTION_CURSOR_DOWN)
                {
                    beeper.BeepMessage();
                    ShopUtil.MoveShopChoiceDown();
                }
            }
        }

        /// <summary>
        /// Commissioning needs enough chits and a crew member of type 2, or of type 10 if there is
        /// none; unlimited mode waives both and uses crew index 0. Chits and crew are taken only
        /// after ShipUtil.Add succeeds, and the message names the last ship in GameState.ships.
        /// </summary>
        private void CommissionShip()
        {
            if (GameState.chits < GameState.currentMenu[GameState.menuChoice].BuyPrice && !GameState.unlimitedMode)
            {
                beeper.BeepError();
                ProgramUtil.Warn(ProgramState.language.GetText("noFunds"));
                return;
            }

            int crewIndex = CrewUtil.GetIndexOfType(2);
            if (crewIndex == -1)
            {
                crewIndex = CrewUtil.GetIndexOfType(10);
            }

            if (crewIndex == -1 && !GameState.unlimitedMode)
            {
                beeper.BeepError();
                ProgramUtil.Warn(ProgramState.language.GetText("shipFactoryNoCrew"));
                return;
            }

            if (crewIndex == -1 && GameState.unlimitedMode)
            {
                crewIndex = 0;
            }

            if (ShipUtil.Add(crewIndex))
            {
                beeper.BeepMessage();
                if (!GameState.unlimitedMode)
                {
                    CrewUtil.Remove(crewIndex);
                    GameState.chits -= GameState.currentMenu[GameState.menuChoice].BuyPrice;
                }

                ProgramUtil.Message(ProgramState.language.GetText("shipEnteredSystem", GameState.ships[GameState.shipCount - 1].name));
            }
            else
            {
                beeper.BeepError();
                ProgramUtil.Warn(ProgramState.language.GetText("errorTooManyShips"));
            }
        }

        /// <summary>
        /// Installs an addon item from the inventory. The engine colour items 147, 148 and 149 are
        /// used up only when they change the colour; the others each add one flag to
        /// GameState.addons and warn if it is already there. An item that is not listed returns
        /// without a message and is not used up.
        /// </summary>
        private void InstallAddon(byte addonTile)
        {
            if (InventoryUtil.Contains(addonTile))
            {
                switch (addonTile)
                {
                    case 147:
                        if (GameState.engineColour != 12)
                        {
                            GameState.engineColour = 12;
                            InventoryUtil.Take(addonTile);
                        }

                        break;
                    case 148:
                        if (GameState.engineColour != 9)
                        {
                            GameState.engineColour = 9;
                            InventoryUtil.Take(addonTile);
                        }

                        break;
                    case 149:
                        if (GameState.engineColour != 10)
                        {
                            GameState.engineColour = 10;
                            InventoryUtil.Take(addonTile);
                        }

                        break;
                    case 145:
                        if (AttributeUtil.Contains(GameState.addons, 1))
                        {
                            ProgramUtil.Warn(ProgramState.language.GetText("alreadyInstalled"));
                        }
                        else
                        {
                            AttributeUtil.Add(GameState.addons, 1);
                            InventoryUtil.Take(addonTile);
                        }

                        break;
                    case 146:
                        if (AttributeUtil.Contains(GameState.addons, 2))
                        {
                            ProgramUtil.Warn(ProgramState.language.GetText("alreadyInstalled"));
                        }
                        else
                        {
                            AttributeUtil.Add(GameState.addons, 2);
                            InventoryUtil.Take(addonTile);
                        }

                        break;
                    case 150:
                        if (AttributeUtil.Contains(GameState.addons, 6))
                        {
                            ProgramUtil.Warn(ProgramState.language.GetText("alreadyInstalled"));
                        }
                        else
                        {
                            AttributeUtil.Add(GameState.addons, 6);
                            InventoryUtil.Take(addonTile);
                        }

                        break;
                    case 151:
                        if (AttributeUtil.Contains(GameState.addons, 7))
                        {
                            ProgramUtil.Warn(ProgramState.language.GetText("alreadyInstalled"));
                        }
                        else
                        {
                            AttributeUtil.Add(GameState.addons, 7);
                            InventoryUtil.Take(addonTile);
                        }

                        break;
                    case 152:
                        if (AttributeUtil.Contains(GameState.addons, 8))
                        {
                            ProgramUtil.Warn(ProgramState.language.GetText("alreadyInstalled"));
                        }
                        else
                        {
                            AttributeUtil.Add(GameState.addons, 8);
                            InventoryUtil.Take(addonTile);
                        }

                        break;
                    case 153:
                        if (AttributeUtil.Contains(GameState.addons, 9))
                        {
                            ProgramUtil.Warn(ProgramState.language.GetText("alreadyInstalled"));
                        }
                        else
                        {
                            AttributeUtil.Add(GameState.addons, 9);
                            InventoryUtil.Take(addonTile);
                        }

                        break;
                    default:
                        return;
                }
            }
            else
            {
                ProgramUtil.Warn(ProgramState.language.GetText("purchaseAddon"));
            }
        }

        private void ProcessPetroopPumpInterface(Entity entity)
        {
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                if (input.GetAnyKey())
                {
                    GameState.showInfoForTile = -1;
                }

                // Buying is allowed below maxPetroop; away from stations it also needs the
                // science, tourism or production rating to be at least 128.
                Sdars.availableActions[Sdars.ACTION_BUY] = GameState.petroop < GameState.maxPetroop && ((entity.type != EntityType.StationType && (entity.ratingScience >= 128 || entity.ratingTourism >= 128 || entity.ratingProduction >= 128)) || entity.type == EntityType.StationType);

                int action = Sdars.GetAction(Sdars.PETROOP_PUMP_MENU);
                if (action == Sdars.ACTION_BACK)
                {
                    beeper.BeepMessage();
                    GameState.currentMenu = null;
                    GameState.menuChoice = 0;
                    GameState.userInterface = 0;
                }
                else if (action == Sdars.ACTION_BUY)
                {
                    this.Refuel(entity);
                }
            }
        }

        /// <summary>
        /// Timers run in a fixed order each frame. Each fires only when its own delay has passed
        /// since it last fired and then records currentTime, so slow frames skip ticks rather than
        /// catching up.
        /// </summary>
        private void ProcessTimers(System system, Entity entity, long currentTime)
        {
            this.ProcessSystemTimer(system, currentTime);
            this.ProcessMiningTimer(currentTime);
            this.ProcessCurrentTiles(system, entity, currentTime);
            this.ProcessParticlesTimer(currentTime);
            this.ProcessCloudsTimer(entity, currentTime);
            this.ProcessWaveSpawnTimer(entity, currentTime);
            this.ProcessWaveTimer(entity, currentTime);
        }

        /// <summary>
        /// Every 100 ms this counts down the funnel beam and ticks the system.
        /// </summary>
        private void ProcessSystemTimer(System system, long currentTime)
        {
            const int POSITION_UPDATE_DELAY = 100;
            if (currentTime >= this.lastSystemEntityAngleUpdate + POSITION_UPDATE_DELAY)
            {
                if (GameState.energyFunnelFired > 0)
                {
                    GameState.energyFunnelFired--;
                }

                system.Tick();
                this.lastSystemEntityAngleUpdate = currentTime;
            }
        }

        /// <summary>
        /// Every 100 ms one mining tick passes. The resource is given on the tick where mineTick is
        /// 1, and only if the ground under the player is still minable or extractable and is cargo,
        /// so a 20-tick mine gives its unit about 2 seconds after it starts. Dig particles appear
        /// on every tick.
        /// </summary>
        private void ProcessMiningTimer(long currentTime)
        {
            const int MINE_UPDATE_DELAY = 100;
            if (currentTime >= this.lastMineUpdate + MINE_UPDATE_DELAY)
            {
                if (GameState.mineTick > 0)
                {
                    if (GameState.mineTick == 1 && TileUtil.IsMinableOrExtractable(GameState.transientGroundTile) && TileUtil.IsCargo(GameState.transientGroundTile))
                    {
                        beeper.BeepAcknowledge();
                        byte resourceTile = GameState.transientGroundTile;
                        InventoryUtil.Give(resourceTile);
                        // Unlike the deconstruct and beam-up paths, the running count here does
                        // not check the current message text; it only compares the last resource.
                        if (ProgramState.lastMessageResource == resourceTile)
                        {
                            ProgramState.messageQuantity++;
                        }
                        else
                        {
                            ProgramState.lastMessageResource = 0;
                            ProgramState.messageQuantity = 1;
                        }

                        ProgramState.lastMessageResource = resourceTile;
                        ProgramUtil.Message(ProgramState.language.GetText("received", ProgramState.language.GetTileName(GameState.transientGroundTile) + " (x" + ProgramState.messageQuantity + ")"));
                        ParticleUtil.Explode(GameState.transientPlayerTileX, GameState.transientPlayerTileZ, 4);
                    }

                    ParticleUtil.Dig(GameState.transientPlayerTileX, GameState.transientPlayerTileZ, 7);
                    GameState.mineTick--;
                }

                this.lastMineUpdate = currentTime;
            }
        }

        /// <summary>
        /// Every 50 ms, but only when cosmosTick is 0, this refreshes active tiles for tile-bearing
        /// entity types, sorting them when they are marked dirty, then checks for hives and tries
        /// random bird spawns.
        /// </summary>
        private void ProcessCurrentTiles(System system, Entity entity, long currentTime)
        {
            const int COSMOS_UPDATE_DELAY = 50;
            if (currentTime >= this.lastCosmosUpdate + COSMOS_UPDATE_DELAY)
            {
                if (GameState.cosmosTick == 0)
                {
                    if (entity.type == EntityType.MoonType || entity.type == EntityType.PlanetType || entity.type == EntityType.RocksType || entity.type == EntityType.GasGiantType || entity.type == EntityType.CometType)
                    {
                        ActiveTileUtil.UpdateFirstFree();
                        EntityUtil.CheckForActiveTiles(entity, GameState.inSystem, GameState.inEntity);
                        if (GameState.activeTilesDirty)
                        {
                            ActiveTileUtil.Sort();
                        }
                    }

                    this.CheckForHives(system, entity);
                    this.SpawnBirds(entity);
                }

                this.lastCosmosUpdate = currentTime;
            }
        }

        /// <summary>
        /// Looks for a finished superstructure whose lowest corner lies up to 4 tiles below the
        /// requested point in both X and Z. It scans the 25 corners from (x - 4, z - 4) to (x, z),
        /// column by column, and builds the first one found. The requested point is read from
        /// GameState, and the request is cleared whether or not anything was found.
        /// </summary>
        private void CheckAreaForSuperStructure(System system, Entity entity, int x, int z)
        {
            bool shouldExit = false;
            for (int areaIteratorX = GameState.checkForSuperStructureX - 4; areaIteratorX <= GameState.checkForSuperStructureX && !shouldExit; areaIteratorX++)
            {
                for (int areaIteratorZ = GameState.checkForSuperStructureZ - 4; areaIteratorZ <= GameState.checkForSuperStructureZ && !shouldExit; areaIteratorZ++)
                {
                    // FindSuperStructure's result picks the structure to build; any value not
                    // listed keeps the scan going.
                    switch (TileUtil.FindSuperStructure(entity, areaIteratorX, areaIteratorZ))
                    {
                        case 212:
                            this.BuildVersePortal(system, entity, areaIteratorX, areaIteratorZ);
                            shouldExit = true;
                            break;
                        case 213:
                            this.BuildParticleAccelerator(entity, areaIteratorX, areaIteratorZ);
                            shouldExit = true;
                            break;
                        case Constant.TILE_PL_SYSTEM:
                            this.BuildShipFactory(system, entity, areaIteratorX, areaIteratorZ);
                            shouldExit = true;
                            break;
                        case 215:
                            this.BuildTerraformer(entity, areaIteratorX, areaIteratorZ);
                            shouldExit = true;
                            break;
                        case 216:
                            this.BuildEnergyFunnel(entity, areaIteratorX, areaIteratorZ);
                            shouldExit = true;
                            break;
                        case 206:
                            this.BuildGreyOrb(entity, areaIteratorX, areaIteratorZ);
                            shouldExit = true;
                            break;
                    }
                }
            }

            GameState.checkForSuperStructureX = GameState.checkForSuperStructureZ = -1;
        }

        /// <summary>
        /// Turns a 5 by 5 footprint at (x, z) into a portal: blocks it, puts tile 212 at its
        /// centre, picks a space colour from 1 to 3, and adds one new entity to the system. The new
        /// entity is one of two types with equal chance, at a distance of 50 to 189 and an angle
        /// that is a multiple of 10 from 0 to 350.
        /// </summary>
        private void BuildVersePortal(System system, Entity entity, int x, int z)
        {
            const int portalEventRange = 5;
            this.BlockArea(entity, x, z, portalEventRange);
            entity.SetAirRaw(x + 2, z + 2, 212);
            system.spaceColour = (byte) (1 + random.Next(3));
            // The entities are copied into an array one slot longer so the new entity goes in the
            // last slot; null slots are copied too.
            Entity[] planets = new Entity[system.entities.Length + 1];
            int planetIterator = 0;
            foreach (Entity planet in system.entities)
            {
                planets[planetIterator] = planet;
                planetIterator++;
            }

            if (random.Next(2) == 0)
            {
                planets[planets.Length - 1] = new Entity(LanguageUtil.GenerateUnknownName(), EntityType.GuttelusType, 0, random.Next(50, 190), random.Next(36) * 10, true, 3, 4, 100);
            }
            else
            {
                planets[planets.Length - 1] = new Entity(LanguageUtil.GenerateUnknownName(), EntityType.DrengelusType, 0, random.Next(50, 190), random.Next(36) * 10, false, 20, 100, (short) (random.Next(9975) + 25));
            }

            // The enlarged array is copied again into a fresh array of the same length, which
            // becomes system.entities.
            system.entities = new Entity[planets.Length];
            planetIterator = 0;
            foreach (Entity planet in planets)
            {
                system.entities[planetIterator] = planet;
                planetIterator++;
            }
        }

        private void BuildParticleAccelerator(Entity entity, int x, int z)
        {
            const int buildEventRange = 5;
            this.BlockArea(entity, x, z, buildEventRange);
            entity.SetAirRaw(x + 2, z + 2, 213);
        }

        private void BuildShipFactory(System system, Entity entity, int x, int z)
        {
            const int buildEventRange = 3;
            this.BlockArea(entity, x, z, buildEventRange);
            entity.SetAirRaw(x + 1, z + 1, Constant.TILE_PL_SYSTEM);
        }

        private void BuildTerraformer(Entity entity, int x, int z)
        {
            const int buildEventRange = 5;
            this.BlockArea(entity, x, z, buildEventRange);
            entity.SetAirRaw(x + 2, z + 2, 215);
        }

        private void BuildEnergyFunnel(Entity entity, int x, int z)
        {
            const int buildEventRange = 5;
            this.BlockArea(entity, x, z, buildEventRange);
            entity.SetAirRaw(x + 2, z + 2, 216);
        }

        /// <summary>
        /// Unlike the other builds, the grey orb clears the air over its 5 by 5 area to the
        /// entity's clear tile and leaves the ground unchanged, so its footprint is not filled with
        /// tile 218.
        /// </summary>
        private void BuildGreyOrb(Entity entity, int x, int z)
        {
            const int buildEventRange = 5;
            for (int areaIteratorX = x; areaIteratorX < x + buildEventRange; areaIteratorX++)
            {
                for (int areaIteratorZ = z; areaIteratorZ < z + buildEventRange; areaIteratorZ++)
                {
                    entity.SetAirRaw(areaIteratorX, areaIteratorZ, entity.GetClearTile());
                }
            }

            entity.SetAirRaw(x + 2, z + 2, 206);
        }

        /// <summary>
        /// Paves a size by size square starting at (x, z) with ground 99 on planets or 98
        /// elsewhere, and fills its air with 218, which Build and BuildPlan refuse to build on. The
        /// caller then overwrites the centre, x + 1 for size 3 or x + 2 for size 5.
        /// </summary>
        private void BlockArea(Entity entity, int x, int z, int size)
        {
            byte tile = entity.type == EntityType.PlanetType ? (byte) 99 : (byte) 98;
            for (int areaIteratorX = x; areaIteratorX < x + size; areaIteratorX++)
            {
                for (int areaIteratorZ = z; areaIteratorZ < z + size; areaIteratorZ++)
                {
                    entity.SetGroundRaw(areaIteratorX, areaIteratorZ, tile);
                    entity.SetAirRaw(areaIteratorX, areaIteratorZ, 218);
                }
            }
        }

        /// <summary>
        /// A hive spawn is considered when cosmosClock is a positive multiple of 700. It happens
        /// where (inSystem + inEntity) % 3 is 2 or the system contains a spore entity, except at
        /// system 0 entity 0 and in the three special systems; system 4, entity 1 qualifies because
        /// 5 % 3 is 2.
        /// </summary>
        private void CheckForHives(System system, Entity entity)
        {
            const long hiveInterval = 700L;
            if (GameState.cosmosClock > 0L && GameState.cosmosClock % hiveInterval == 0L)
            {
                if ((GameState.inSystem + GameState.inEntity) % 3 == 2 || system.Contains(EntityType.SporeType))
                {
                    if (GameState.inSystem != 0 || GameState.inEntity != 0)
                    {
                        if (GameState.inSystem != GameState.lintorianSystem && GameState.inSystem != GameState.beeboopSystem && GameState.inSystem != GameState.grogSystem)
                        {
                            SystemUtil.SpawnHive(system, entity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ten random tries over the whole width and the editable depth. Sky tile 193 is placed on
        /// ground 101 whose x - 1 neighbour is not 101 and whose sky is empty, so these tiles
        /// appear only on the low-X edges of 101 patches.
        /// </summary>
        private void SpawnBirds(Entity entity)
        {
            const int birdSpawnChances = 10;
            for (int birdSpawnIterator = 0; birdSpawnIterator < birdSpawnChances; ++birdSpawnIterator)
            {
                int birdPosX = random.Next(entity.GetWidth()), birdPosZ = random.Next(entity.GetEditableDepth());
                if (entity.GetGroundRaw(birdPosX, birdPosZ) == 101 && entity.GetGround(birdPosX - 1, birdPosZ) != 101 && entity.GetSkyRaw(birdPosX, birdPosZ) == 0)
                {
                    entity.SetSkyRaw(birdPosX, birdPosZ, 193);
                }
            }
        }

        /// <summary>
        /// Local variant used after building: ten tries at offsets from -5 to +4 on each axis
        /// (Next(10) minus 5) around (x, z), with the same ground and sky conditions but the
        /// non-raw accessors.
        /// </summary>
        private void SpawnBirds(Entity entity, int x, int z)
        {
            const int birdSpawnChances = 10;
            for (int birdSpawnIterator = 0; birdSpawnIterator < birdSpawnChances; ++birdSpawnIterator)
            {
                int radius = 5;
                int birdPosX = x + random.Next(radius * 2) - radius, birdPosZ = z + random.Next(radius * 2) - radius;
                if (entity.GetGround(birdPosX, birdPosZ) == 101 && entity.GetGround(birdPosX - 1, birdPosZ) != 101 && entity.GetSky(birdPosX, birdPosZ) == 0)
                {
                    entity.SetSky(birdPosX, birdPosZ, 193);
                }
            }
        }

        /// <summary>
        /// Every 40 ms: moves the funnel beam draw position on, emits an engine particle only if
        /// the player moved since the last tick, and updates every ship particle. lastBodyPosY
        /// holds the Z position.
        /// </summary>
        private void ProcessParticlesTimer(long currentTime)
        {
            const int particleUpdateDelay = 40;
            if (currentTime >= this.lastParticlesUpdate + particleUpdateDelay)
            {
                if (GameState.energyFunnelDrawToX < 255)
                {
                    GameState.energyFunnelDrawToX++;
                }

                if (GameState.bodyPosX != GameState.lastBodyPosX || GameState.bodyPosZ != GameState.lastBodyPosY)
                {
                    ParticleUtil.EmitShipParticle(8, GameState.transientPlayerTileX, GameState.transientPlayerTileZ, this.random.Next(50), GameState.engineColour);
                }

                GameState.lastBodyPosX = GameState.bodyPosX;
                GameState.lastBodyPosY = GameState.bodyPosZ;
                foreach (ShipParticle shipParticle in GameState.shipParticles)
                {
                    ParticleUtil.ProcessShipParticle(shipParticle);
                }

                this.lastParticlesUpdate = currentTime;
            }
        }

        private void ProcessCloudsTimer(Entity entity, long currentTime)
        {
            // Clouds advance every 200 ms.
            const int cloudsUpdateDelay = 200;
            if (currentTime >= this.lastCloudsUpdate + cloudsUpdateDelay)
            {
                EntityUtil.ProcessClouds(entity);
                this.lastCloudsUpdate = currentTime;
            }
        }

        /// <summary>
        /// Every 100 ms, 32 random positions across the width and editable depth are each passed to
        /// TileUtil.SpawnWave.
        /// </summary>
        private void ProcessWaveSpawnTimer(Entity entity, long currentTime)
        {
            const int waveSpawnUpdateDelay = 100;
            if (currentTime >= this.lastWaveSpawnUpdate + waveSpawnUpdateDelay)
            {
                const int waveSpawnLoop = 32;
                for (int waveIterator = 0; waveIterator < waveSpawnLoop; waveIterator++)
                {
                    int waveSpawnX = this.random.Next(entity.GetWidth()), waveSpawnZ = this.random.Next(entity.GetEditableDepth());
                    TileUtil.SpawnWave(entity, waveSpawnX, waveSpawnZ);
                }

                this.lastWaveSpawnUpdate = currentTime;
            }
        }

        private void ProcessWaveTimer(Entity entity, long currentTime)
        {
            // Existing waves advance every 250 ms, a slower rate than spawning.
            const int waveProcessUpdateDelay = 250;
            if (currentTime >= this.lastWaveProcessUpdate + waveProcessUpdateDelay)
            {
                TileUtil.ProcessWaves(entity);
                this.lastWaveProcessUpdate = currentTime;
            }
        }

        /// <summary>
        /// Switches sides when the player steps onto a flipper square. The camera and mid-screen
        /// terms cancel on both sides of each comparison, so the first test holds when bodyPosX is
        /// -(editableWidth + 2) and bodyPosZ is 0, and the second when bodyPosX is 2 and bodyPosZ
        /// is 0. With editableWidth 64, X -66 jumps to 0 and X 2 jumps to -62. Neither landing spot
        /// is a trigger spot, and the camera X snaps to the new position.
        /// </summary>
        private void CheckFlippers(Entity entity, Beeper beeper)
        {
            if (entity.CanFlip())
            {
                int editableWidth = entity.GetEditableWidth(), bodyPosXWithCam = GameState.bodyPosX - GameState.bodyCamPosX + ProgramState.midScreenX, bodyPosZWithCam = GameState.bodyPosZ - GameState.bodyCamPosZ + ProgramState.midScreenY;
                int backOfLhsFlipper = ProgramState.midScreenX - editableWidth - GameState.bodyCamPosX, midOfFlippers = ProgramState.midScreenY - entity.GetEditableDepth() / 2 - GameState.bodyCamPosZ;
                const int flipperPadding = 2;
                const int flippersMargin = 0;
                if (bodyPosXWithCam == backOfLhsFlipper - flipperPadding && bodyPosZWithCam == midOfFlippers + (entity.GetEditableDepth() / 2) + flippersMargin)
                {
                    beeper.BeepAcknowledge();
                    GameState.bodyPosX += editableWidth + flipperPadding;
                    GameState.bodyCamPosX = GameState.bodyPosX;
                    GameState.flipSide = !GameState.flipSide;
                }

                if (bodyPosXWithCam == backOfLhsFlipper + editableWidth + flipperPadding && bodyPosZWithCam == midOfFlippers + (entity.GetEditableDepth() / 2) + flippersMargin)
                {
                    beeper.BeepAcknowledge();
                    GameState.bodyPosX -= editableWidth + flipperPadding;
                    GameState.bodyCamPosX = GameState.bodyPosX;
                    GameState.flipSide = !GameState.flipSide;
                }
            }
        }

        /// <summary>
        /// Damage to a station that is not a pirate port sets a headline and adds a fine of 1000.
        /// The warning transmission is sent only when it is not already the current one.
        /// </summary>
        private void CheckForSpaceStationDamage(System system, Entity entity)
        {
            const int stationDamageFine = 1000;
            if (entity.type == EntityType.StationType && !EntityUtil.IsPiratePort(system, entity))
            {
                GameState.headline = ProgramState.language.GetText("eventSpaceStationAttack") + entity.name + ProgramState.language.GetText("eventIn") + system.name + ProgramState.language.GetText("eventSystem");
                GameState.fine += stationDamageFine;
                Transmission lastTransmission = TransmissionUtil.GetCurrent();
                if (lastTransmission == null || !lastTransmission.text.Equals(ProgramState.language.GetText("spaceStationDamage")))
                {
                    TransmissionUtil.Send(5, GameState.inSystem, GameState.inEntity, ProgramState.language.GetText("spaceStationDamage"));
                }
            }
        }
    }
}
