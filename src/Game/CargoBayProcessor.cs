/*
 * Drives the cargo bay room each frame. Process first runs the general room controls and moves the
 * selection cursor over a five-by-six grid of inventory slots. When zoomed in close above a moon,
 * planet, rocks, gas giant, station or comet, it works out the player's tile on that body, sets
 * which fill, fit and beam actions are available, and handles them. ProcessContextControls then
 * handles track, info, move/place and jettison for the selected slot. Each inventory row holds an
 * item tile id in column 0 and a quantity in column 1, and all shared state lives in the static
 * GameState, ProgramState and Sdars.availableActions.
 */
using UnityEngine;

namespace Game
{
    /**
     * Handles player cargo items within the cargo bay room.
     * */
    class CargoBayProcessor
    {
        /// <summary>
        /// Class describing musical tones/notes/beeps.
        /// </summary>
        private Beeper beeper;

        /// <summary>
        /// Class which reads user's keystrokes and maps them onto class variables.
        /// </summary>
        private Input input;

        /// <summary>
        /// Constructs a new cargo bay processor class and initializes the values.
        /// </summary>
        /// <param name="input">The user input processor.</param>
        /// <param name="beeper">The beeper class.</param>
        public CargoBayProcessor( Input input, Beeper beeper )
        {
            this.input = input;
            this.beeper = beeper;
        }

        /// <summary>
        /// Checks for user interaction on the cargo bay interface, and modifies game state accordingly.
        /// </summary>
        public void Process()
        {
            // General and cursor controls run first, so any cursor move made this frame already
            // changes which slot the context menus below test for cargo.
            ProcessGeneralControls();
            ProcessCursorControls();

            // The body-specific actions only apply at the close pod zoom over one of the six
            // listed body types; a null entity falls through to the else branch.
            Entity entity = PlayerUtil.GetCurrentEntity();
            if ( GameState.zoom == Constant.CLOSE_POD_ZOOM && entity != null &&
                 ( entity.type == EntityType.MoonType || entity.type == EntityType.PlanetType ||
                   entity.type == EntityType.RocksType || entity.type == EntityType.GasGiantType ||
                   entity.type == EntityType.StationType || entity.type == EntityType.CometType ) )
            {
                ProcessContextAboveBodyControls( entity );
            }
            else
            {
                // Clears the three body-only actions so the context menu cannot offer them after
                // the player leaves close zoom or moves off a suitable body.
                Sdars.availableActions[Sdars.ACTION_FILL_YARD] =
                Sdars.availableActions[Sdars.ACTION_FIT_ADDON] =
                Sdars.availableActions[Sdars.ACTION_BEAM_OUT] = false;
            }

            // Runs after the above-body handler, which has already acted on fill and fit; this
            // handler skips those two actions.
            ProcessContextControls();
        }

        /// <summary>
        /// General section of cargo bay controls: open, close, etc.
        /// </summary>
        private void ProcessGeneralControls()
        {
            // Any key is ignored while a text field is being typed into or while the key lock is
            // set, for example right after a move or place in ProcessContextControls.
            if ( !ProgramState.typing && !ProgramState.keyLock )
            {
                // Meditating is offered only while the destruction system is off.
                Sdars.availableActions[Sdars.ROOM_MENU_MEDITATE] = GameState.destructionSystemOn == false;

                // Both leaving through the menu and meditating are handled here; meditating calls
                // the same GameUtil.Transition as the C key does.
                int action = Sdars.GetAction( Sdars.ROOM_GENERAL_MENU );
                if ( action == Sdars.ACTION_BACK )
                    Leave();
                else if ( action == Sdars.ROOM_MENU_MEDITATE )
                    GameUtil.Transition( GameState.zoom, 0 );

                // The V key here only shows the destruct-on warning and never leaves the room
                // itself.
                if ( input.vKey && GameState.destructionSystemOn )
                    ProgramUtil.Message( ProgramState.language.GetText( "cannotLeaveDestructOn" ) );

                // The C key leaves through GameUtil.Transition with the current zoom, unless the
                // destruction system is on.
                if ( input.cKey )
                {
                    if ( GameState.destructionSystemOn )
                        ProgramUtil.Message( ProgramState.language.GetText( "cannotLeaveDestructOn" ) );
                    else
                        GameUtil.Transition( GameState.zoom, 0 );
                }
            }
        }

        /// <summary>
        /// Cargo bay cursor controls: scrolling up, down, left and right.
        /// </summary>
        private void ProcessCursorControls()
        {
            if ( !ProgramState.typing && !ProgramState.keyLock )
            {
                // Each frame reads at most one cardinal action, and every move beeps before the
                // index changes.
                switch ( Sdars.GetAction( Sdars.CARDINAL_MOVEMENT_MENU ) )
                {
                    case Sdars.ACTION_CURSOR_UP:
                        MoveSelectorUp();
                        break;
                    case Sdars.ACTION_CURSOR_DOWN:
                        MoveSelectorDown();
                        break;
                    case Sdars.ACTION_CURSOR_LEFT:
                        MoveSelectorLeft();
                        break;
                    case Sdars.ACTION_CURSOR_RIGHT:
                        MoveSelectorRight();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Moves cursor up by one unit for upward movement.
        /// </summary>
        private void MoveSelectorUp()
        {
            beeper.BeepAcknowledge();
            // The slot grid is five wide, so moving up subtracts 5, and the top row wraps to the
            // bottom row by adding 25. For example, slot 2 goes to 27, and slot 12 goes to 7.
            if ( GameState.cargoChoice < 5 )
                GameState.cargoChoice += 25;
            else
                GameState.cargoChoice -= 5;
        }

        /// <summary>
        /// Moves cursor down by one unit for downward movement.
        /// </summary>
        private void MoveSelectorDown()
        {
            beeper.BeepAcknowledge();
            // This is the inverse of moving up: the bottom row (25 to 29) wraps to the top row by
            // subtracting 25, so 27 goes to 2. Any other slot goes down one row, so 12 goes to 17.
            if ( GameState.cargoChoice >= 25 )
                GameState.cargoChoice -= 25;
            else
                GameState.cargoChoice += 5;
        }

        /// <summary>
        /// Moves cursor left by one unit for leftward movement.
        /// </summary>
        private void MoveSelectorLeft()
        {
            beeper.BeepAcknowledge();
            // Column 0 wraps to column 4 of the same row, so 10 goes to 14. Any other slot steps
            // one left, so 13 goes to 12.
            if ( GameState.cargoChoice % 5 == 0 )
                GameState.cargoChoice += 4;
            else
                GameState.cargoChoice--;
        }

        /// <summary>
        /// Moves cursor right by one unit for rightward movement.
        /// </summary>
        private void MoveSelectorRight()
        {
            beeper.BeepAcknowledge();
            // Column 4 wraps to column 0 of the same row, so 14 goes to 10. Any other slot steps
            // one right, so 11 goes to 12.
            if ( GameState.cargoChoice % 5 == 4 )
                GameState.cargoChoice -= 4;
            else
                GameState.cargoChoice++;
        }

        /// <summary>
        /// Processes the player's interactions when positioned above a body.
        /// </summary>
        /// <param name="entity">The supporting body.</param>
        private void ProcessContextAboveBodyControls( Entity entity )
        {
            // Turns the body's position into the player's tile on it by adding an offset fixed per
            // body type. On a flipped moon, planet or comet the x offset is doubled. For example,
            // a planet with bodyPosX 10 and flipSide true gives 10 + 128 + 128 = 266. Any other
            // type leaves both coordinates at 0.
            int playerTileX = 0, playerTileZ = 0;
            switch ( entity.type )
            {
                case EntityType.RocksType:
                    playerTileX = GameState.bodyPosX + 32;
                    playerTileZ = GameState.bodyPosZ + 16;
                    break;
                case EntityType.GasGiantType:
                    playerTileX = GameState.bodyPosX + 64;
                    playerTileZ = GameState.bodyPosZ + 32;
                    break;
                case EntityType.CometType:
                    playerTileX = GameState.bodyPosX + 32 +
                                 ( GameState.flipSide ? 32 : 0 );
                    playerTileZ = GameState.bodyPosZ + 8;
                    break;
                case EntityType.MoonType:
                    playerTileX = GameState.bodyPosX + 64 +
                                 ( GameState.flipSide ? 64 : 0 );
                    playerTileZ = GameState.bodyPosZ + 16;
                    break;
                case EntityType.PlanetType:
                    playerTileX = GameState.bodyPosX + 128 +
                                 ( GameState.flipSide ? 128 : 0 );
                    playerTileZ = GameState.bodyPosZ + 32;
                    break;
                case EntityType.StationType:
                    playerTileX = GameState.bodyPosX + 16;
                    playerTileZ = GameState.bodyPosZ + 8;
                    // A station never offers fill or fit. Both flags are still recomputed further
                    // down while input is being accepted.
                    Sdars.availableActions[Sdars.ACTION_FILL_YARD] =
                        Sdars.availableActions[Sdars.ACTION_FIT_ADDON] = false;
                    break;
                default:
                    break;
            }

            // Refreshes the cached ground and air tiles around the player's tile before any action
            // tests them this frame.
            UpdateGroundAndAir( entity, playerTileX, playerTileZ );

            if ( !ProgramState.typing && !ProgramState.keyLock )
            {
                // Any key press hides the tile info panel that the info action opens.
                if ( input.GetAnyKey() )
                {
                    GameState.showInfoForTile = -1;
                }

                // A body counts as editable only while the player is inside a system or entity,
                // and not inside the three named special systems. This flag gates only beaming
                // out.
                bool editableBody =
                    ( entity.type == EntityType.MoonType || entity.type == EntityType.PlanetType ||
                      entity.type == EntityType.RocksType || entity.type == EntityType.GasGiantType ||
                      entity.type == EntityType.StationType || entity.type == EntityType.CometType ) && ( GameState.inSystem != 0 || GameState.inEntity != 0 ) &&
                    GameState.inSystem != GameState.lintorianSystem && GameState.inSystem != GameState.beeboopSystem &&
                    GameState.inSystem != GameState.grogSystem;
                // A slot holds cargo only if it has a nonzero item id and a positive quantity.
                bool hasCargo = GameState.inventory[GameState.cargoChoice, 0] != 0 &&
                                GameState.inventory[GameState.cargoChoice, 1] > 0;

                // Filling is offered only when the ground under the player's tile is tile 109,
                // which is the same ground value FillYard checks and flood-fills over.
                Sdars.availableActions[Sdars.ACTION_FILL_YARD] = GameState.zoom == Constant.CLOSE_POD_ZOOM && hasCargo &&
                                             entity.GetGround( playerTileX, playerTileZ ) == 109;
                // Fitting needs an addon item and a TILE_PL_SYSTEM air tile anywhere in the 3×3
                // block centred on the player's tile, including the tile itself.
                Sdars.availableActions[Sdars.ACTION_FIT_ADDON] = GameState.zoom == Constant.CLOSE_POD_ZOOM && hasCargo &&
                                             TileUtil.IsAddon( GameState.inventory[
                                                 GameState.cargoChoice, 0] ) &&
                                             ( entity.GetAir( playerTileX - 1,
                                                   playerTileZ - 1 ) == Constant.TILE_PL_SYSTEM ||
                                               entity.GetAir( playerTileX, playerTileZ - 1 ) == Constant.TILE_PL_SYSTEM ||
                                               entity.GetAir( playerTileX + 1,
                                                   playerTileZ - 1 ) == Constant.TILE_PL_SYSTEM ||
                                               entity.GetAir( playerTileX - 1,
                                                   playerTileZ ) == Constant.TILE_PL_SYSTEM ||
                                               entity.GetAir( playerTileX, playerTileZ ) == Constant.TILE_PL_SYSTEM ||
                                               entity.GetAir( playerTileX + 1,
                                                   playerTileZ ) == Constant.TILE_PL_SYSTEM ||
                                               entity.GetAir( playerTileX - 1,
                                                   playerTileZ + 1 ) == Constant.TILE_PL_SYSTEM ||
                                               entity.GetAir( playerTileX, playerTileZ + 1 ) == Constant.TILE_PL_SYSTEM ||
                                               entity.GetAir( playerTileX + 1,
                                                   playerTileZ + 1 ) == Constant.TILE_PL_SYSTEM );
                // On a station, only item 126 can be beamed out; on any other body, any cargo can
                // be beamed out, as long as the body is editable.
                Sdars.availableActions[Sdars.ACTION_BEAM_OUT] =
                    GameState.zoom == Constant.CLOSE_POD_ZOOM && hasCargo &&
                    ( entity.type != EntityType.StationType ||
                      ( entity.type == EntityType.StationType &&
                        GameState.inventory[GameState.cargoChoice, 0] == 126 &&
                        GameState.inventory[GameState.cargoChoice, 1] > 0 ) ) &&
                    editableBody;

                // Each action is gated by ActionUtil.CanPerform with the argument shown. When that
                // refuses, FlagCannotPerform reports it through the beeper and nothing changes.
                switch ( Sdars.GetAction( Sdars.CARGO_BAY_CONTEXT_MENU ) )
                {
                    case Sdars.ACTION_FILL_YARD:
                        if ( ActionUtil.CanPerform( 8 ) )
                        {
                            FillYard( entity, playerTileX, playerTileZ );
                        }
                        else
                            ActionUtil.FlagCannotPerform( beeper );

                        break;
                    case Sdars.ACTION_FIT_ADDON:
                        if ( ActionUtil.CanPerform( 5 ) )
                        {
                            // The inventory stores ids wider than a byte, so the id is cast down
                            // because FitAddon switches on byte tile values.
                            FitAddon( ( byte ) GameState.inventory[GameState.cargoChoice, 0] );
                        }
                        else
                            ActionUtil.FlagCannotPerform( beeper );

                        break;
                    case Sdars.ACTION_BEAM_OUT:
                        if ( ActionUtil.CanPerform( 8 ) )
                            InventoryUtil.BeamDown( beeper, GameState.cargoChoice, entity, playerTileX, playerTileZ );
                        else
                            ActionUtil.FlagCannotPerform( beeper );

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Processes the player's interactions when they are outside of any relevant tile space or body.
        /// </summary>
        private void ProcessContextControls()
        {
            if ( !ProgramState.typing && !ProgramState.keyLock )
            {
                // The info panel is reset before the menu is read, so an info action chosen in the
                // same frame sets it again afterwards.
                if ( input.GetAnyKey() )
                {
                    GameState.showInfoForTile = -1;
                }

                bool hasCargo = GameState.inventory[GameState.cargoChoice, 0] != 0 &&
                                GameState.inventory[GameState.cargoChoice, 1] > 0;

                // Tracking stays available with an empty slot whenever something is already
                // tracked, so the player can still turn tracking off.
                Sdars.availableActions[Sdars.ACTION_TRACK] =
                    hasCargo || GameState.trackCargo > -1;
                Sdars.availableActions[Sdars.ACTION_INFO] = hasCargo;
                // Moving is offered only while nothing is held, and placing only while a slot
                // index is held, so at most one of the two is offered.
                Sdars.availableActions[Sdars.ACTION_MOVE_CARGO] = hasCargo && GameState.pickedUpCargo == -1;
                Sdars.availableActions[Sdars.ACTION_PLACE_CARGO] = GameState.pickedUpCargo > -1;
                Sdars.availableActions[Sdars.ACTION_JETTISON] = hasCargo;

                switch ( Sdars.GetAction( Sdars.CARGO_BAY_CONTEXT_MENU ) )
                {
                    case Sdars.ACTION_TRACK:
                        beeper.BeepAcknowledge();
                        // Choosing track on the item already tracked, or on a slot with zero
                        // quantity, clears tracking (-1). Otherwise the slot's item id becomes the
                        // tracked id.
                        if ( GameState.inventory[GameState.cargoChoice, 0] == GameState.trackCargo )
                            GameState.trackCargo = -1;
                        else if ( GameState.inventory[GameState.cargoChoice, 1] == 0 )
                            GameState.trackCargo = -1;
                        else
                            GameState.trackCargo =
                                GameState.inventory[GameState.cargoChoice, 0];

                        break;
                    case Sdars.ACTION_INFO:
                        beeper.BeepAcknowledge();
                        GameState.showInfoForTile =
                            GameState.inventory[GameState.cargoChoice, 0];
                        break;
                    case Sdars.ACTION_MOVE_CARGO:
                    case Sdars.ACTION_PLACE_CARGO:
                        if ( ActionUtil.CanPerform( 8 ) )
                        {
                            MoveOrPlaceCargo();
                        }
                        else
                            ActionUtil.FlagCannotPerform( beeper );

                        // The key lock is set after a move or place, so the M and P shortcuts
                        // below cannot fire a second swap in the same frame.
                        ProgramState.keyLock = true;
                        break;
                    case Sdars.ACTION_JETTISON:
                        // Any held slot is dropped before jettisoning, so a later place cannot
                        // swap into a slot that has just been emptied.
                        GameState.pickedUpCargo = -1;
                        if ( ActionUtil.CanPerform( 18 ) )
                        {
                            // This passes a fresh lookup of the current entity, which can be null;
                            // Jettison checks for null before each entity test.
                            Jettison( PlayerUtil.GetCurrentEntity() );
                        }
                        else
                            ActionUtil.FlagCannotPerform( beeper );

                        break;
                    // Fill and fit are already handled in the above-body pass, and beam out is not
                    // listed here, so all three are ignored in this switch.
                    case Sdars.ACTION_FILL_YARD:
                    case Sdars.ACTION_FIT_ADDON:
                        /** Handled in ProcessContextAboveBodyControls. */
                        break;
                    default:
                        break;
                }

                if ( !ProgramState.keyLock )
                {
                    // The shortcuts mirror the menu: M places a held slot, and P picks up the
                    // selected slot when it has cargo and nothing is held.
                    if ( ( input.mKey && GameState.pickedUpCargo > -1 ) ||
                         ( input.pKey && hasCargo && GameState.pickedUpCargo == -1 ) )
                        if ( ActionUtil.CanPerform( 8 ) )
                            MoveOrPlaceCargo();
                        else ActionUtil.FlagCannotPerform( beeper );
                }
            }
        }

        /// <summary>
        /// Picks up cargo and puts it in the player's hand if they weren't already holding something, or puts down
        /// the cargo they're holding. If the player was already holding cargo, it will try to swap the two items.
        /// </summary>
        private void MoveOrPlaceCargo()
        {
            // A pick-up stores only the slot index and leaves the inventory untouched until the
            // matching place. For example, picking slot 3, moving to slot 8 and placing swaps
            // slots 3 and 8, and placing on the same slot swaps it with itself.
            if ( GameState.pickedUpCargo == -1 )
            {
                beeper.BeepMessage();
                GameState.pickedUpCargo = GameState.cargoChoice;
            }
            else
            {
                beeper.BeepAcknowledge();
                InventoryUtil.Swap( GameState.pickedUpCargo, GameState.cargoChoice );
                // The interior cargo bay is refreshed after the swap so the view shows the new
                // slot order.
                InteriorUtil.UpdateInteriorCargoBay();
                GameState.pickedUpCargo = -1;
            }
        }

        /// <summary>
        /// Applies an addon based on the resource type. For paints, the colour is modified, while for others
        /// a certain bit in the addon attribute array will be toggled on if it's not already on.
        /// </summary>
        /// <param name="addonTile">The resource being used to increase the system's technology level.</param>
        private void FitAddon( byte addonTile )
        {
            // Tiles 147, 148 and 149 set the engine colour to 12, 9 and 10, and use up one item
            // only if the colour changes; fitting the current colour again does nothing and shows
            // no warning.
            switch ( addonTile )
            {
                case 147:
                    if ( GameState.engineColour != 12 )
                    {
                        GameState.engineColour = 12;
                        InventoryUtil.Take( addonTile );
                    }

                    break;
                case 148:
                    if ( GameState.engineColour != 9 )
                    {
                        GameState.engineColour = 9;
                        InventoryUtil.Take( addonTile );
                    }

                    break;
                case 149:
                    if ( GameState.engineColour != 10 )
                    {
                        GameState.engineColour = 10;
                        InventoryUtil.Take( addonTile );
                    }

                    break;
                // Each remaining addon tile sets its own flag once. A repeat shows
                // "alreadyInstalled" and keeps the item, and unlisted tiles are ignored.
                case 145:
                    if ( AttributeUtil.Contains( GameState.addons, ( byte ) Addon.BeamMeUpScotty ) )
                        ProgramUtil.Warn( ProgramState.language.GetText( "alreadyInstalled" ) );
                    else
                    {
                        AttributeUtil.Add( GameState.addons, ( byte ) Addon.BeamMeUpScotty );
                        InventoryUtil.Take( addonTile );
                    }

                    break;
                case 146:
                    if ( AttributeUtil.Contains( GameState.addons, ( byte ) Addon.Wormhole ) )
                        ProgramUtil.Warn( ProgramState.language.GetText( "alreadyInstalled" ) );
                    else
                    {
                        AttributeUtil.Add( GameState.addons, ( byte ) Addon.Wormhole );
                        InventoryUtil.Take( addonTile );
                    }

                    break;
                case 150:
                    if ( AttributeUtil.Contains( GameState.addons, ( byte ) Addon.ZoomDrive ) )
                        ProgramUtil.Warn( ProgramState.language.GetText( "alreadyInstalled" ) );
                    else
                    {
                        AttributeUtil.Add( GameState.addons, ( byte ) Addon.ZoomDrive );
                        InventoryUtil.Take( addonTile );
                    }

                    break;
                case 151:
                    if ( AttributeUtil.Contains( GameState.addons, ( byte ) Addon.RadiationCompensator ) )
                        ProgramUtil.Warn( ProgramState.language.GetText( "alreadyInstalled" ) );
                    else
                    {
                        AttributeUtil.Add( GameState.addons, ( byte ) Addon.RadiationCompensator );
                        InventoryUtil.Take( addonTile );
                    }

                    break;
                case 152:
                    if ( AttributeUtil.Contains( GameState.addons, ( byte ) Addon.FuelInjector ) )
                        ProgramUtil.Warn( ProgramState.language.GetText( "alreadyInstalled" ) );
                    else
                    {
                        AttributeUtil.Add( GameState.addons, ( byte ) Addon.FuelInjector );
                        InventoryUtil.Take( addonTile );
                    }

                    break;
                case 153:
                    if ( AttributeUtil.Contains( GameState.addons, ( byte ) Addon.ZippEngine ) )
                        ProgramUtil.Warn( ProgramState.language.GetText( "alreadyInstalled" ) );
                    else
                    {
                        AttributeUtil.Add( GameState.addons, ( byte ) Addon.ZippEngine );
                        InventoryUtil.Take( addonTile );
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Places the player cargo item as a wall around their vehicle.
        /// </summary>
        /// <param name="entity">The player vehicle.</param>
        /// <param name="x">The player's tile position in the vehicle on the x-axis.</param>
        /// <param name="z">The player's tile position in the vehicle on the z-axis.</param>
        private void FillYard( Entity entity, int x, int z )
        {
            // While ship component 3 is flagged, filling always fails with an error beep and a
            // warning.
            if ( GameState.shipComponents[3] == true )
            {
                beeper.BeepError();
                ProgramUtil.Warn( ProgramState.language.GetText( "damagedMisuseTelepopper" ) );
                return;
            }

            // Outside any system or entity the method returns with no message.
            if ( GameState.inSystem != 0 || GameState.inEntity != 0 )
            {
                if ( GameState.inventory[GameState.cargoChoice, 0] != 0 &&
                     GameState.inventory[GameState.cargoChoice, 1] > 0 )
                {
                    // If the ground under the player is not tile 109, nothing happens and no
                    // message is shown.
                    if ( entity.GetGround( x, z ) == 109 )
                    {
                        beeper.BeepAcknowledge();
                        // The player's own air tile must be passable, or the whole fill is refused
                        // with "noBeamSite".
                        if ( TileUtil.IsPassable( entity.GetAirRaw( x, z ) ) )
                        {
                            byte item = ( byte ) GameState.inventory[GameState.cargoChoice, 0];
                            short quantity = GameState.inventory[GameState.cargoChoice, 1];

                            // Places one item per loop, up to the slot quantity. The quantity is
                            // read once before the loop, and each placed item is taken from the
                            // inventory.
                            short i = 0;
                            while ( i < quantity )
                            {
                                FloodFillUtil.Reset();
                                // The last-filled coordinates are reset to -1 before each search,
                                // so a coordinate left over from the previous pass cannot be read
                                // as a new site.
                                GameState.lastFilledX = GameState.lastFilledZ = -1;
                                FloodFillUtil.FindLocationToPlace( entity, x, z, 109 );

                                // -1 means the flood fill from the player's tile found no free
                                // tile 109 location, so the loop stops early.
                                if ( GameState.lastFilledX == -1 || GameState.lastFilledZ == -1 )
                                    break;
                                else
                                    entity.SetAir( GameState.lastFilledX, GameState.lastFilledZ, item );

                                InventoryUtil.Take( item );
                                i++;
                            }

                            // If the flood fill ran out of sites, one more item goes on the
                            // player's own tile if it is still passable. For example, with 5 items
                            // and 3 flood-fill sites, 4 are placed and the fifth stays in the
                            // slot.
                            if ( i < quantity )
                            {
                                if ( TileUtil.IsPassable( entity.GetAirRaw( x, z ) ) )
                                {
                                    entity.SetAir( x, z, item );
                                    InventoryUtil.Take( item );
                                    GameState.lastFilledX = x;
                                    GameState.lastFilledZ = z;
                                    i++;
                                }
                            }

                            // The message reports the count actually placed, which can be below
                            // the slot quantity.
                            ProgramState.messageQuantity = i;
                            ProgramState.lastMessageResource = item;
                            ProgramUtil.Message( ProgramState.language.GetText( "beamedDown",
                                ProgramState.language.GetTileName( item ), ProgramState.messageQuantity ) );
                        }
                        else
                        {
                            beeper.BeepError();
                            ProgramUtil.Warn( ProgramState.language.GetText( "noBeamSite" ) );
                        }
                    }
                }
                else
                {
                    beeper.BeepError();
                    ProgramUtil.Warn( ProgramState.language.GetText( "nothingToBeam" ) );
                }
            }
        }

        /// <summary>
        /// Discards the item as trash from the player's current selection.
        /// </summary>
        private void Jettison( Entity entity )
        {
            // Item id and quantity are read once from the selected slot; an empty id or a quantity
            // of zero or less falls to "nothingToJettison".
            byte item = ( byte ) GameState.inventory[GameState.cargoChoice, 0];
            short quantity = GameState.inventory[GameState.cargoChoice, 1];

            if ( item != 0 && quantity > 0 )
            {
                switch ( item )
                {
                    // Item 97 can only be jettisoned while at a station; anywhere else it is kept
                    // with a "jettisonLifeForms" warning.
                    case 97:
                        if ( entity != null && entity.type == EntityType.StationType )
                        {
                            beeper.BeepAcknowledge();
                            InventoryUtil.Jettison( item );
                        }
                        else
                        {
                            beeper.BeepError();
                            ProgramUtil.Warn( ProgramState.language.GetText( "jettisonLifeForms" ) );
                        }

                        break;
                    // Item 140 is always jettisoned. At a Guttelus with varA false and varC 0, it
                    // also replaces that entity in the current system's list with a new husk
                    // entity at the same distance and angle.
                    case 140:
                        beeper.BeepAcknowledge();
                        InventoryUtil.Jettison( item );
                        if ( entity != null && entity.type == EntityType.GuttelusType && entity.varA == false &&
                             entity.varC == 0 )
                        {
                            PlayerUtil.GetCurrentSystem().entities[GameState.inEntity] =
                                new Entity( ProgramState.language.GetText( "husk" ), EntityType.HuskType, 0, entity.distance,
                                    entity.angle );
                        }

                        break;
                    // Item 19 is always jettisoned. At a Drengelus, with no seeds already held and
                    // the BeamMeUpScotty addon fitted, the player also receives one seeds item.
                    case 19:
                        beeper.BeepAcknowledge();
                        InventoryUtil.Jettison( item );
                        if ( entity != null && entity.type == EntityType.DrengelusType && !InventoryUtil.Contains( Constant.DRENGELUS_SEEDS ) &&
                            AttributeUtil.Contains( GameState.addons, ( byte ) Addon.BeamMeUpScotty ) )
                        {
                            ProgramUtil.Message( ProgramState.language.GetText( "pickedUp",
                                ProgramState.language.GetTileName( Constant.DRENGELUS_SEEDS ), 1 ) );
                            InventoryUtil.Give( Constant.DRENGELUS_SEEDS );
                        }

                        break;
                    case 238:
                        {
                            beeper.BeepAcknowledge();
                            // AddPlanet returns -1 when no entity can be added; in that case the
                            // item is kept and a warning is shown. Otherwise the item goes and a
                            // transmission about the new entry at that index is sent, with the
                            // portrait chosen by the doggos flag.
                            int index = SystemUtil.AddPlanet();
                            if ( index > -1 )
                            {
                                InventoryUtil.Jettison( item );
                                TransmissionUtil.Send( GameState.doggos ? Constant.DOGGO_PORTRAIT : Constant.COOKIE_CUTTER_PORTRAIT,
                                    GameState.inSystem, index, ProgramState.language.GetText( "planetCreated" ) ); 
                            }
                            else
                            {
                                ProgramUtil.Warn( ProgramState.language.GetText( "warnTooManyEntities" ) );
                            }
                        }
                        break;
                    case 237:
                        {
                            beeper.BeepAcknowledge();
                            // This follows the same flow as item 238, but adds a station.
                            int index = SystemUtil.AddStation();
                            if ( index > -1 )
                            {
                                InventoryUtil.Jettison( item );
                                TransmissionUtil.Send( GameState.doggos ? Constant.DOGGO_PORTRAIT : Constant.COOKIE_CUTTER_PORTRAIT,
                                    GameState.inSystem, index, ProgramState.language.GetText( "stationCreated" ) );
                            }
                            else
                            {
                                ProgramUtil.Warn( ProgramState.language.GetText( "warnTooManyEntities" ) );
                            }
                        }
                        break;
                    default:
                        /** If trash was resistant to being thrown away, insert the cases above. */
                        beeper.BeepAcknowledge();
                        InventoryUtil.Jettison( item );
                        break;
                }
            }
            else
            {
                beeper.BeepError();
                ProgramUtil.Warn( ProgramState.language.GetText( "nothingToJettison" ) );
            }
        }

        /// <summary>
        /// Fetches the ground tiles around the player position and sets the cached information.
        /// </summary>
        /// <param name="entity">The entity containing the tiles.</param>
        /// <param name="playerTileX">The player's x position.</param>
        /// <param name="playerTileZ">The player's z position.</param>
        private void UpdateGroundAndAir( Entity entity, int playerTileX, int playerTileZ )
        {
            // The reflection tile is read at the player's tile shifted back by the reflection
            // offset, and is 0 whenever that shifted tile falls outside the entity's width or
            // editable depth.
            if ( playerTileX - GameState.transientReflectionX >= 0 &&
                 playerTileX - GameState.transientReflectionX < entity.GetWidth() &&
                 playerTileZ - GameState.transientReflectionZ >= 0 &&
                 playerTileZ - GameState.transientReflectionZ < entity.GetEditableDepth() )
                GameState.transientReflectionTile = entity.GetGround( playerTileX - GameState.transientReflectionX,
                    playerTileZ - GameState.transientReflectionZ );
            else GameState.transientReflectionTile = 0;

            // The player tile itself is range-checked before any raw read; if it falls outside,
            // all six cached tiles are cleared to 0.
            if ( playerTileX >= 0 && playerTileX < entity.GetWidth() && playerTileZ >= 0 &&
                 playerTileZ < entity.GetEditableDepth() )
            {
                GameState.transientGroundTile = entity.GetGroundRaw( playerTileX, playerTileZ );
                // North is z - 1, east is x + 1, south is z + 1 and west is x - 1. These use
                // GetGround rather than the raw read used for the centre tile.
                GameState.transientGroundTileNorth = entity.GetGround( playerTileX, playerTileZ - 1 );
                GameState.transientGroundTileEast = entity.GetGround( playerTileX + 1, playerTileZ );
                GameState.transientGroundTileSouth = entity.GetGround( playerTileX, playerTileZ + 1 );
                GameState.transientGroundTileWest = entity.GetGround( playerTileX - 1, playerTileZ );
                GameState.transientAirTile = entity.GetAirRaw( playerTileX, playerTileZ );
            }
            else
            {
                GameState.transientAirTile = 0;
                GameState.transientGroundTileWest = 0;
                GameState.transientGroundTileSouth = 0;
                GameState.transientGroundTileEast = 0;
                GameState.transientGroundTileNorth = 0;
                GameState.transientGroundTile = 0;
            }
        }

        /// <summary>
        /// Leaves the cargo bay and clean up state.
        /// </summary>
        private void Leave()
        {
            // The interior is refreshed before leaving. Clearing the held slot without a swap
            // leaves the item where it was.
            beeper.BeepAcknowledge();
            InteriorUtil.UpdateInteriorCargoBay();
            GameState.pickedUpCargo = -1;
            GameState.menuChoice = Constant.MENU_DEFAULT;
            GameState.room = Constant.ROOM_SHIP_DEFAULT;
        }
    }
}
