/*
 * Handles one frame of player input in the ship's engineering room: leaving, moving the component
 * selector, and acting on the selected ship component or addon. Process runs general controls,
 * then cursor movement, then clears the addon-removal option and re-enables it only when the
 * camera is at close pod zoom over one of five ship entity types, and finally handles the context
 * menu. Everything is coordinated through shared static state: GameState holds the selection, ship
 * components, addons and transient tile readings, while Sdars.availableActions gates which menu
 * actions can be picked and Sdars.GetAction reports the one chosen. Input handling is skipped
 * while ProgramState.typing or keyLock is set, though tile readings above the ship still refresh.
 */
using UnityEngine;
using static Game.Sdars;

namespace Game {

    internal class EngineeringProcessor {

        Beeper beeper;
        Input input;

        public EngineeringProcessor(Input input, Beeper beeper) {
            this.input = input;
            this.beeper = beeper;
        }

        public void Process() {
            ProcessGeneralControls();
            ProcessCursorControls();
            Entity entity = PlayerUtil.GetCurrentEntity();
            // Reset every frame so removal is offered only while the above-body check below turns
            // it back on; otherwise the option would stay on after leaving close zoom or the ship.
            Sdars.availableActions[Sdars.ENGINEERING_CONTEXT_REMOVE] = false;
            if (GameState.zoom == Constant.CLOSE_POD_ZOOM && entity != null) {
                // Only these five ship types have a layout offset in
                // ProcessContextAboveBodyControls.
                if (entity.type == Constant.INT_TYPE_SHIP_STA || entity.type == Constant.INT_TYPE_SHIP_FTR || entity.type == Constant.INT_TYPE_SHIP_SHT || entity.type == Constant.INT_TYPE_SHIP_WLD || entity.type == Constant.INT_TYPE_SHIP_STAT) {
                    ProcessContextAboveBodyControls(entity);
                }
            }
            ProcessContextControls();
        }

        void ProcessGeneralControls() {
            if (!ProgramState.typing && !ProgramState.keyLock) {

                // Disable options while the destruction sequence is running
                Sdars.availableActions[Sdars.ROOM_MENU_MEDITATE] = !GameState.destructionSystemOn;
                // Meditate and the E hotkey lead to the same transition to the default menu at the
                // current zoom.
                int action = Sdars.GetAction(Sdars.ROOM_GENERAL_MENU);

                // Look down at yourself, or leave room
                if (action == Sdars.ACTION_BACK) {
                    Leave();
                } else if (action == Sdars.ROOM_MENU_MEDITATE) {
                    GameUtil.Transition(GameState.zoom, Constant.MENU_DEFAULT);
                }
                // V only produces the warning here; nothing else in this handler acts on it.
                if ((input.vKey && GameState.destructionSystemOn)) {
                    ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn")); // hotkey V cannot be used if you have just started the destruction sequence
                }
                // E is refused while the destruction sequence runs; the early return ends the
                // handler before the transition.
                if (input.eKey) {
                    if (GameState.destructionSystemOn) {
                        ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn"));  // hotkey E cannot be used if you have just started the destruction sequence
                        return;
                    }
                    GameUtil.Transition(GameState.zoom, Constant.MENU_DEFAULT);
                }
            }
        }

        void ProcessCursorControls() {
            if (!ProgramState.typing && !ProgramState.keyLock) {
                if (input.upKey || input.wKey) {
                    MoveSelectorUp();
                } else if (input.downKey || input.sKey) {
                    MoveSelectorDown();
                }
            }
        }

        /// <summary>
        /// Works out which tile of the entity the player stands over from the body position plus a
        /// per-type offset, refreshes the transient tile readings, and offers addon removal only
        /// near a system tile.
        /// </summary>
        void ProcessContextAboveBodyControls(Entity entity) {
            int playerTileX;
            int playerTileZ;
            switch (entity.type) {
                case Constant.INT_TYPE_SHIP_STA:
                    playerTileX = GameState.bodyPosX + 64;
                    playerTileZ = GameState.bodyPosZ + 32;
                    break;
                case Constant.INT_TYPE_SHIP_STAT:
                    playerTileX = GameState.bodyPosX + 32;
                    playerTileZ = GameState.bodyPosZ + 16;
                    break;
                case Constant.INT_TYPE_SHIP_FTR:
                    // For the flippable types the X offset doubles when flipSide is set: a fighter
                    // at bodyPosX 10 maps to tile 74, or 138 when flipped.
                    playerTileX = GameState.bodyPosX + 64 + (GameState.flipSide ? 64 : 0);
                    playerTileZ = GameState.bodyPosZ + 16;
                    break;
                case Constant.INT_TYPE_SHIP_WLD:
                    playerTileX = GameState.bodyPosX + 128 + (GameState.flipSide ? 128 : 0);
                    playerTileZ = GameState.bodyPosZ + 32;
                    break;
                case Constant.INT_TYPE_SHIP_SHT:
                    playerTileX = GameState.bodyPosX + 32 + (GameState.flipSide ? 32 : 0);
                    playerTileZ = GameState.bodyPosZ + 8;
                    break;
                default:
                    (playerTileX, playerTileZ) = (0, 0);
                    break;
            }
            // Runs before the typing/keyLock check, so tile readings update even while input is
            // blocked.
            UpdateGroundAndAir(entity, playerTileX, playerTileZ);
            if (!ProgramState.typing && !ProgramState.keyLock) {
                if (input.GetAnyKey()) {
                    GameState.showInfoForTile = -1; // Turn off info panel        
                }
                // Removal needs an addon row (componentChoice at or past
                // ENGINEERING_MENU_ADDON_OFFSET) holding a non-zero addon, and a TILE_PL_SYSTEM
                // air tile anywhere in the 3×3 block centred on the player tile. Short-circuiting
                // means the addons array is indexed only once the choice is in the addon range.
                Sdars.availableActions[Sdars.ENGINEERING_CONTEXT_REMOVE] = GameState.componentChoice >= Constant.ENGINEERING_MENU_ADDON_OFFSET && GameState.addons[GameState.componentChoice - Constant.ENGINEERING_MENU_ADDON_OFFSET] > 0 && (entity.GetAir(playerTileX - 1, playerTileZ - 1) == Constant.TILE_PL_SYSTEM || entity.GetAir(playerTileX, playerTileZ - 1) == Constant.TILE_PL_SYSTEM || entity.GetAir(playerTileX + 1, playerTileZ - 1) == Constant.TILE_PL_SYSTEM || entity.GetAir(playerTileX - 1, playerTileZ) == Constant.TILE_PL_SYSTEM || entity.GetAir(playerTileX, playerTileZ) == Constant.TILE_PL_SYSTEM || entity.GetAir(playerTileX + 1, playerTileZ) == Constant.TILE_PL_SYSTEM || entity.GetAir(playerTileX - 1, playerTileZ + 1) == Constant.TILE_PL_SYSTEM || entity.GetAir(playerTileX, playerTileZ + 1) == Constant.TILE_PL_SYSTEM || entity.GetAir(playerTileX + 1, playerTileZ + 1) == Constant.TILE_PL_SYSTEM);
                if (Sdars.GetAction(Sdars.ENGINEERING_CONTEXT_MENU) == Sdars.ENGINEERING_CONTEXT_REMOVE) {
                    if (ActionUtil.CanPerform(Constant.HOST_ADDON_UNINSTALL)) {
                        // AttributeUtil.Remove receives the addon value held in the selected slot,
                        // and only after the uninstall permission check passes; otherwise the
                        // beeper flags the refusal.
                        AttributeUtil.Remove(GameState.addons, GameState.addons[GameState.componentChoice - Constant.ENGINEERING_MENU_ADDON_OFFSET]);
                    } else {
                        ActionUtil.FlagCannotPerform(beeper);
                    }
                }
            }
        }

        /// <summary>
        /// Sets which context actions are offered for the current selection, then performs the one
        /// chosen from the menu or by the space hotkey.
        /// </summary>
        void ProcessContextControls() {
            if (!ProgramState.typing && !ProgramState.keyLock) {
                // Rows below ENGINEERING_MENU_ADDON_OFFSET index shipComponents directly; rows at
                // or above it index addons after subtracting the offset. Inspect needs a non-zero
                // addon, repair needs the component flag to be true (Repair clears it), and
                // upgrade stays offered while maxPetroop is below PETRO_MAXIMUM.
                Sdars.availableActions[Sdars.ENGINEERING_CONTEXT_INSPECT] = (GameState.componentChoice >= Constant.ENGINEERING_MENU_ADDON_OFFSET && GameState.addons[GameState.componentChoice - Constant.ENGINEERING_MENU_ADDON_OFFSET] > 0);
                Sdars.availableActions[Sdars.ENGINEERING_CONTEXT_REPAIR] = (GameState.componentChoice < Constant.ENGINEERING_MENU_ADDON_OFFSET && GameState.shipComponents[GameState.componentChoice]);
                Sdars.availableActions[Sdars.ENGINEERING_CONTEXT_UPGRADE] = GameState.maxPetroop < Constant.PETRO_MAXIMUM;
                int action = Sdars.GetAction(Sdars.ENGINEERING_CONTEXT_MENU);
                if (action == Sdars.ENGINEERING_CONTEXT_INSPECT) {
                    beeper.BeepMessage();
                    // Maps the addon value to an info tile id counted from EXT_TYPE_SHIP_STA_HP:
                    // an addon value of 3 shows tile EXT_TYPE_SHIP_STA_HP + 2.
                    GameState.showInfoForTile = (byte)(Constant.EXT_TYPE_SHIP_STA_HP + GameState.addons[GameState.componentChoice - Constant.ENGINEERING_MENU_ADDON_OFFSET] - 1);
                } else if (action == Sdars.ENGINEERING_CONTEXT_UPGRADE) {
                    // The same CanPerform(4) check guards upgrade and both repair paths;
                    // UpgradePetroopStorage still checks the petro stock itself.
                    if (ActionUtil.CanPerform(4)) {
                        beeper.BeepAcknowledge();
                        UpgradePetroopStorage();
                    } else {
                        ActionUtil.FlagCannotPerform(beeper);
                    }
                } else if (action == Sdars.ENGINEERING_CONTEXT_FUEL_PETROOP) {
                    if (ActionUtil.CanPerform(Constant.HOST_FUEL_TO_PETROOP_TOGGLE)) {
                        beeper.BeepAcknowledge();
                        // Only flips the flag; no resources change here.
                        GameState.convertFuelToPetroop = !GameState.convertFuelToPetroop;
                    } else {
                        ActionUtil.FlagCannotPerform(beeper);
                    }
                } else if (action == Sdars.ENGINEERING_CONTEXT_REPAIR) {
                    if (ActionUtil.CanPerform(4)) {
                        Repair();
                    } else {
                        ActionUtil.FlagCannotPerform(beeper);
                    }
                }
                // Allow repair action from any menu via hotkey
                if (input.spaceKey && Sdars.availableActions[Sdars.ENGINEERING_CONTEXT_REPAIR]) {
                    Sdars.lastAction = Sdars.ENGINEERING_CONTEXT_REPAIR;
                    if (ActionUtil.CanPerform(4)) {
                        Repair();
                    } else {
                        ActionUtil.FlagCannotPerform(beeper);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selection one row up, wrapping from MENU_DEFAULT or anything below it to
        /// ENGINEERING_MENU_MAX; each move closes the info panel so it never describes a row that
        /// is no longer selected.
        /// </summary>
        void MoveSelectorUp() {
            beeper.BeepMessage();
            GameState.showInfoForTile = -1; // Make sure the info panel is turned off
            if (GameState.componentChoice <= Constant.MENU_DEFAULT) {
                GameState.componentChoice = Constant.ENGINEERING_MENU_MAX;
            } else {
                GameState.componentChoice--;
            }
        }

        /// <summary>
        /// Mirror of MoveSelectorUp: at or past ENGINEERING_MENU_MAX the selection wraps back to
        /// MENU_DEFAULT.
        /// </summary>
        void MoveSelectorDown() {
            beeper.BeepMessage();
            GameState.showInfoForTile = -1; // Make sure the info panel is turned off
            if (GameState.componentChoice >= Constant.ENGINEERING_MENU_MAX) {
                GameState.componentChoice = Constant.MENU_DEFAULT;
            } else {
                GameState.componentChoice++;
            }
        }

        /// <summary>
        /// Uses the cost template REPAIR_MENU holds for the selected row, where each row of
        /// resources is an (item, amount) pair. Every pair is checked before anything is taken, so
        /// a shortfall in any one leaves the inventory untouched. Unlimited mode skips both the
        /// requirement and the deduction.
        /// </summary>
        void Repair() {
            BuildTemplate component = Constant.REPAIR_MENU[GameState.componentChoice];
            bool enoughResources = true;
            for (int i = 0; i < component.resources.GetLength(0); i++) {
                if (InventoryUtil.GetAmount(component.resources[i, 0]) < component.resources[i, 1]) {
                    enoughResources = false;
                }
            }
            if (enoughResources || GameState.unlimitedMode) {
                beeper.BeepAcknowledge();
                // Clearing the flag marks the component repaired, which also stops repair being
                // offered for it on later frames.
                GameState.shipComponents[GameState.componentChoice] = false;
                if (!GameState.unlimitedMode) {
                    for (int i = 0; i < component.resources.GetLength(0); i++) {
                        InventoryUtil.Take(component.resources[i, 0], component.resources[i, 1]);
                    }
                }
            } else {
                beeper.BeepError();
                ProgramUtil.Warn(ProgramState.language.GetText("warnRepairInsufficient")); // not enough resources to repair this component
            }
        }

        /// <summary>
        /// Each upgrade costs CONSUME_PETROTALL units of EXT_TYPE_CONSUMABLE_PETRO, nothing in
        /// unlimited mode, and raises maxPetroop by one; on a shortfall nothing is taken and a
        /// warning is shown.
        /// </summary>
        void UpgradePetroopStorage() {
            if (InventoryUtil.GetAmount(Constant.EXT_TYPE_CONSUMABLE_PETRO) >= Constant.CONSUME_PETROTALL || GameState.unlimitedMode) {
                beeper.BeepAcknowledge();
                if (!GameState.unlimitedMode) {
                    InventoryUtil.Take(Constant.EXT_TYPE_CONSUMABLE_PETRO, Constant.CONSUME_PETROTALL);
                }
                GameState.maxPetroop++;
                ProgramUtil.Message(ProgramState.language.GetText("petroopUpgradeSuccess", Constant.CONSUME_PETROTALL, ProgramState.language.GetTileName(Constant.EXT_TYPE_CONSUMABLE_PETRO))); // successfully upgraded petroop storage
            } else {
                beeper.BeepError();
                ProgramUtil.Warn(ProgramState.language.GetText("petroopUpgradeWarning", Constant.CONSUME_PETROTALL, ProgramState.language.GetTileName(Constant.EXT_TYPE_CONSUMABLE_PETRO))); // not enough resources to upgrade petroop storage
            }
        }

        // ######################################## Utility methods ######################################

        void UpdateGroundAndAir(Entity entity, int playerTileX, int playerTileZ) {
            // Ground (if candidate tile is within ship bounds)
            if (playerTileX - GameState.transientReflectionX >= Constant.INT_ZERO && playerTileX - GameState.transientReflectionX < entity.GetWidth() && playerTileZ - GameState.transientReflectionZ >= Constant.INT_ZERO && playerTileZ - GameState.transientReflectionZ < entity.GetEditableDepth()) {
                // The reflection tile reads the ground shifted back by transientReflectionX/Z, and
                // the bounds test uses that shifted position: player tile (70,40) with offset
                // (6,8) reads ground (64,32) if it lies within width and editable depth.
                GameState.transientReflectionTile = entity.GetGround(playerTileX - GameState.transientReflectionX, playerTileZ - GameState.transientReflectionZ);
            } else {
                GameState.transientReflectionTile = Constant.ZERO;
            }

            // Interesting tiles (if candidate tile is within ship bounds)
            if (playerTileX >= Constant.INT_ZERO && playerTileX < entity.GetWidth() && playerTileZ >= Constant.INT_ZERO && playerTileZ < entity.GetEditableDepth()) {
                // Raw readings are taken at the player tile itself; the four neighbours use
                // GetGround and are read even when the player tile sits on the edge of the
                // editable area.
                GameState.transientGroundTile = entity.GetGroundRaw(playerTileX, playerTileZ);
                GameState.transientGroundTileNorth = entity.GetGround(playerTileX, playerTileZ - 1);
                GameState.transientGroundTileEast = entity.GetGround(playerTileX + 1, playerTileZ);
                GameState.transientGroundTileSouth = entity.GetGround(playerTileX, playerTileZ + 1);
                GameState.transientGroundTileWest = entity.GetGround(playerTileX - 1, playerTileZ);
                GameState.transientAirTile = entity.GetAirRaw(playerTileX, playerTileZ);
            } else {
                // Off the ship every reading becomes Constant.ZERO, so no tile from an earlier
                // frame is left behind.
                GameState.transientAirTile = Constant.ZERO;
                GameState.transientGroundTileWest = Constant.ZERO;
                GameState.transientGroundTileSouth = Constant.ZERO;
                GameState.transientGroundTileEast = Constant.ZERO;
                GameState.transientGroundTileNorth = Constant.ZERO;
                GameState.transientGroundTile = Constant.ZERO;
            }
        }

        /// <summary>
        /// Returns to the ship's default room with the menu selection reset; reached through the
        /// back action.
        /// </summary>
        void Leave() {
            beeper.BeepAcknowledge();
            GameState.menuChoice = Constant.MENU_DEFAULT;
            GameState.room = Constant.ROOM_SHIP_DEFAULT;
        }

    }

}
