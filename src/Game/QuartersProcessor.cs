/*
 * Handles one frame of input in the crew quarters: leaving, moving a selector over the crew slots,
 * and inspecting or dismissing the selected crew member. Process runs general controls, cursor
 * movement and then the context menu, all through shared GameState fields and Sdars menu
 * availability. Cursor movement, unlike the other steps, runs even while ProgramState.typing or
 * keyLock is set.
 */
using static Game.Sdars;

namespace Game {

    internal class QuartersProcessor {

        Beeper beeper;
        Input input;

        public QuartersProcessor(Input input, Beeper beeper) {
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
                // U is the quarters hotkey for the same transition as the meditate action.
                if (input.uKey) {
                    if (GameState.destructionSystemOn) {
                        ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn")); // hotkey U cannot be used if you have just started the destruction sequence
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
        /// selectedCrewMember indexes a grid two slots wide and three high, slots 0 to 5; up adds 2
        /// and stops at the top row, so slot 3 goes to 5 and 5 stays.
        /// </summary>
        void MoveSelectorUp() {
            beeper.BeepAcknowledge();
            if (GameState.selectedCrewMember < 4) {
                GameState.selectedCrewMember += 2;
            }
        }

        /// <summary>
        /// Down subtracts 2 and stops at the bottom row, slots 0 and 1.
        /// </summary>
        void MoveSelectorDown() {
            beeper.BeepAcknowledge();
            if (GameState.selectedCrewMember >= 2) {
                GameState.selectedCrewMember -= 2;
            }
        }

        /// <summary>
        /// Odd slots form the right column; left moves to the even neighbour, 3 to 2, and does
        /// nothing in the left column.
        /// </summary>
        void MoveSelectorLeft() {
            beeper.BeepAcknowledge();
            if (GameState.selectedCrewMember % 2 == 1) {
                GameState.selectedCrewMember -= 1;
            }
        }

        /// <summary>
        /// Right moves an even slot to the odd one beside it, 4 to 5, and does nothing in the right
        /// column.
        /// </summary>
        void MoveSelectorRight() {
            beeper.BeepAcknowledge();
            if (GameState.selectedCrewMember % 2 == 0) {
                GameState.selectedCrewMember += 1;
            }
        }

        void ProcessContextControls() {
            if (!ProgramState.typing && !ProgramState.keyLock) {
                if (input.GetAnyKey()) {
                    GameState.showInfoForCrew = -1; // Turn off info panel        
                }
                // Slot 0 can never be dismissed; both actions need a crew type above zero in the
                // selected slot.
                Sdars.availableActions[Sdars.QUARTERS_CONTEXT_DISMISS] = GameState.selectedCrewMember > 0 && GameState.crew[GameState.selectedCrewMember, Constant.CREW_KEY_TYPE] > 0;
                Sdars.availableActions[Sdars.QUARTERS_CONTEXT_INSPECT] = GameState.crew[GameState.selectedCrewMember, Constant.CREW_KEY_TYPE] > 0;
                int action = Sdars.GetAction(Sdars.QUARTERS_CONTEXT_MENU);
                if (action == Sdars.QUARTERS_CONTEXT_INSPECT) {
                    beeper.BeepAcknowledge();
                    // The crew info panel is keyed by the member's rank value.
                    GameState.showInfoForCrew = GameState.crew[GameState.selectedCrewMember, Constant.CREW_KEY_RANK];
                } else if (action == Sdars.QUARTERS_CONTEXT_DISMISS) {
                    beeper.BeepAcknowledge();
                    // The name is built before CrewUtil.Remove, while the slot still holds the
                    // member's type and rank.
                    ProgramUtil.Message(ProgramState.language.GetText("dismissed", CrewUtil.GetName(GameState.crew[GameState.selectedCrewMember, Constant.CREW_KEY_TYPE], GameState.crew[GameState.selectedCrewMember, Constant.CREW_KEY_RANK]))); // [XXX] [YYY] is dismissed
                    CrewUtil.Remove(GameState.selectedCrewMember);
                    // The quarters interior is rebuilt after removal, and the info panel is closed
                    // since its member is gone.
                    InteriorUtil.UpdateInteriorQuarters();
                    GameState.showInfoForCrew = -1;
                }
            }
        }

        void Leave() {
            beeper.BeepAcknowledge();
            // The quarters interior is refreshed on the way out as well.
            InteriorUtil.UpdateInteriorQuarters();
            GameState.menuChoice = Constant.MENU_DEFAULT;
            GameState.room = Constant.ROOM_SHIP_DEFAULT;
        }

    }

}
