/*
 * Handles one frame of input in the ready room, where a cursor moves over sixteen collectible
 * slots and a collectible the player owns can be inspected. Process runs general controls, cursor
 * movement and the context menu in that order; cursor movement is not held back by typing or
 * keyLock. The slot index lookingAtCollectible is shared through GameState and maps to item id
 * EXT_TYPE_COLLECTIBLE_DEFAULT plus the index.
 */
using static Game.Sdars;

namespace Game {

    internal class ReadyroomProcessor {

        Beeper beeper;
        Input input;

        public ReadyroomProcessor(Input input, Beeper beeper) {
            this.input = input;
            this.beeper = beeper;
        }

        public void Process() {
            ProcessGeneralControls();
            ProcessCursorControls();
            ProcessContextControls();
        }

        void ProcessGeneralControls() {
            if (!ProgramState.typing && !ProgramState.keyLock) {

                // Disable options while the destruction sequence is running
                Sdars.availableActions[Sdars.ROOM_MENU_MEDITATE] = !GameState.destructionSystemOn;
                int action = Sdars.GetAction(Sdars.ROOM_GENERAL_MENU);

                // Look down at yourself, or leave room
                if (action == Sdars.ACTION_BACK) {
                    Leave();
                } else if (action == Sdars.ROOM_MENU_MEDITATE) {
                    GameUtil.Transition(GameState.zoom, Constant.MENU_DEFAULT);
                }
                if ((input.vKey && GameState.destructionSystemOn)) {
                    ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn")); // hotkey V cannot be used if you have just started the destruction sequence
                }
                // M is the ready room hotkey for the same transition as the meditate action.
                if (input.mKey) {
                    if (GameState.destructionSystemOn) {
                        ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn")); // hotkey M cannot be used if you have just started the destruction sequence
                        return;
                    }
                    GameUtil.Transition(GameState.zoom, Constant.MENU_DEFAULT);
                }
            }
        }

        void ProcessCursorControls() {
            if (input.upKey || input.wKey) {
                MoveSelectorUp();
            } else if (input.downKey || input.sKey) {
                MoveSelectorDown();
            } else if (input.leftKey || input.aKey) {
                MoveSelectorLeft();
            } else if (input.rightKey || input.dKey) {
                MoveSelectorRight();
            }
        }

        /// <summary>
        /// Slots form two rows of eight, indices 0–7 and 8–15. Up and down both switch rows by
        /// adding or subtracting 8, so 3 becomes 11 and 11 becomes 3.
        /// </summary>
        void MoveSelectorUp() {
            beeper.BeepAcknowledge();
            if (GameState.lookingAtCollectible < 8) {
                GameState.lookingAtCollectible += 8;
            } else {
                GameState.lookingAtCollectible -= 8;
            }
        }

        void MoveSelectorDown() {
            beeper.BeepAcknowledge();
            if (GameState.lookingAtCollectible >= 8) {
                GameState.lookingAtCollectible -= 8;
            } else {
                GameState.lookingAtCollectible += 8;
            }
        }
        /// <summary>
        /// Left wraps within the row: 0 goes to 7 and 8 to 15.
        /// </summary>
        void MoveSelectorLeft() {
            beeper.BeepAcknowledge();
            if (GameState.lookingAtCollectible % 8 == 0) {
                GameState.lookingAtCollectible += 7;
            } else {
                GameState.lookingAtCollectible -= 1;
            }
        }
        /// <summary>
        /// Right wraps within the row: 7 goes to 0 and 15 to 8.
        /// </summary>
        void MoveSelectorRight() {
            beeper.BeepAcknowledge();
            if (GameState.lookingAtCollectible % 8 == 7) {
                GameState.lookingAtCollectible -= 7;
            } else {
                GameState.lookingAtCollectible += 1;
            }
        }

        void ProcessContextControls() {
            if (!ProgramState.typing && !ProgramState.keyLock) {
                if (input.GetAnyKey()) {
                    GameState.showInfoForTile = -1; // Turn off info panel        
                }
                // Inspect is offered only when GameState.collectibles contains the item id for the
                // slot; slot 5 needs EXT_TYPE_COLLECTIBLE_DEFAULT + 5.
                Sdars.availableActions[Sdars.READYROOM_CONTEXT_INSPECT] = AttributeUtil.Contains(GameState.collectibles, (byte)(Constant.EXT_TYPE_COLLECTIBLE_DEFAULT + GameState.lookingAtCollectible));
                if (Sdars.GetAction(Sdars.READYROOM_CONTEXT_MENU) == Sdars.READYROOM_CONTEXT_INSPECT) {
                    beeper.BeepAcknowledge();
                    // The info panel shows the same item id whose ownership was just checked.
                    GameState.showInfoForTile = (short)(Constant.EXT_TYPE_COLLECTIBLE_DEFAULT + GameState.lookingAtCollectible);
                }
            }
        }

        void Leave() {
            beeper.BeepAcknowledge();
            GameState.menuChoice = Constant.MENU_DEFAULT;
            GameState.room = Constant.ROOM_SHIP_DEFAULT;
        }
    }

}
