/*
 * Handles input at an administration office, and Process chooses the screen each frame. Any
 * outstanding GameState.fine takes over until it is paid or the player leaves; otherwise a bounty
 * board is shown. The fine path spends carried chits first, then bank chits. With no money at all
 * it sends the player back to the ship with a transmission. The bounty path cycles
 * GameState.selectedShip through GameState.transientBountyShips, trades completion tokens for
 * chits, and can send a transmission naming the selected ship and the system it lies in. All state
 * lives in the static GameState, Sdars and ProgramState.
 */
using System;

namespace Game
{
    class AdministrationProcessor
    {
        /// <summary>
        /// Picks one of five bounty text keys, bounty0 to bounty4, when a ship is marked.
        /// </summary>
        private Random random;

        private Beeper beeper;
        private Input input;

        public AdministrationProcessor(Input input, Beeper beeper)
        {
            this.input = input;
            this.beeper = beeper;

            random = new Random();
        }

        public void Process()
        {
            // Any positive fine hides the bounty board entirely, so bounties become reachable only
            // once GameState.fine is back to zero.
            if (GameState.fine > 0)
            {
                ProcessFineControls();
            }
            else
            {
                ProcessBountiesControls();
            }
        }

        private void ProcessFineControls()
        {
            // Menu and key handling is skipped while text is being typed or keys are locked, so a
            // keystroke meant for a text field does not also trigger an action.
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                switch (Sdars.GetAction(Sdars.ADMINISTRATION_FINE_MENU))
                {
                    case Sdars.ACTION_BACK:
                        {
                            Leave();
                            break;
                        }
                    case Sdars.ACTION_PAY_FINE:
                        {
                            PayFine();
                            // The player returns to the ship's default room after paying, even if
                            // the money ran out; whatever is left stays in GameState.fine and
                            // brings this screen back next visit.
                            GameState.room = Constant.ROOM_SHIP_DEFAULT;
                            break;
                        }
                }

                if (input.iKey)
                {
                    Leave();
                }
            }
        }

        private void PayFine()
        {
            // Carried chits are spent before bank chits. For example, fine 300, chits 100 and
            // bankChits 500 leave chits 0 and fine 200 after the first loop, then bankChits 300
            // and fine 0 after the second. Each loop stops early when its pool runs dry, so part
            // of the fine can remain.
            if (GameState.chits + GameState.bankChits > 0)
            {
                // The bound is copied because GameState.fine shrinks inside the loop; using it
                // directly as the bound while i grows would stop after about half the fine. The
                // second loop re-reads it for the same reason.
                int fine = GameState.fine;

                for (int i = 0; i < fine; i++)
                {
                    if (GameState.chits <= 0)
                    {
                        break;
                    }

                    GameState.chits--;
                    GameState.fine--;
                }

                fine = GameState.fine;

                for (int i = 0; i < fine; i++)
                {
                    if (GameState.bankChits <= 0)
                    {
                        break;
                    }

                    GameState.bankChits--;
                    GameState.fine--;
                }
            }
            else
            {
                // With nothing carried or banked, the player is put back on the ship and both the
                // waypoint being sought and the one being moved to are cleared to -1.
                GameState.room = Constant.ROOM_SHIP_DEFAULT;
                GameState.seekingWaypoint = GameState.moveToWaypoint = -1;

                // With the destruction system on, only a message is shown, and neither the
                // transmission nor the zoom transition happens.
                if (GameState.destructionSystemOn)
                {
                    ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn"));
                    return;
                }

                // The portrait byte is one of two values chosen by GameState.doggos, and the view
                // then transitions from the current zoom to 0.
                TransmissionUtil.Send(((GameState.doggos == false) ? (byte)26 : (byte)31), ProgramState.language.GetText("fineNotPaid"));
                GameUtil.Transition(GameState.zoom, 0);
            }
        }

        private void Leave()
        {
            // Shared exit: sounds an acknowledge, resets menuChoice to MENU_DEFAULT and returns to
            // the ship's default room.
            beeper.BeepAcknowledge();
            GameState.menuChoice = Constant.MENU_DEFAULT;
            GameState.room = Constant.ROOM_SHIP_DEFAULT;
        }

        private void ProcessBountiesControls()
        {
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                switch (Sdars.GetAction(Sdars.VERTICAL_MENU))
                {
                    case Sdars.VERTICAL_MENU_UP:
                        {
                            beeper.BeepMessage();
                            // Moving the selection restarts the transmission static for
                            // STATIC_LENGTH ms from now and resets selectedOrder. Moving up from
                            // the first ship wraps to the last: with 4 ships, 0 becomes 3.
                            GameState.transmissionStaticUpdate = ProgramUtil.GetMillis() + Constant.STATIC_LENGTH;
                            GameState.selectedOrder = 0;

                            if (GameState.selectedShip > 0)
                            {
                                GameState.selectedShip--;
                            }
                            else
                            {
                                GameState.selectedShip = GameState.transientBountyShips.Count - 1;
                            }

                            Sdars.Reset();
                            break;
                        }
                    case Sdars.VERTICAL_MENU_DOWN:
                        {
                            beeper.BeepMessage();
                            GameState.transmissionStaticUpdate = ProgramUtil.GetMillis() + Constant.STATIC_LENGTH;
                            GameState.selectedOrder = 0;

                            // Moving down from the last ship wraps to the first: with 4 ships, 3
                            // becomes 0.
                            if (GameState.selectedShip < GameState.transientBountyShips.Count - 1)
                            {
                                GameState.selectedShip++;
                            }
                            else
                            {
                                GameState.selectedShip = 0;
                            }

                            Sdars.Reset();
                            break;
                        }
                }

                Ship ship = null;
                // ship stays null when the list is null or empty, and that also keeps ACTION_MARK
                // unavailable below.
                if (GameState.transientBountyShips != null && GameState.transientBountyShips.Count > 0)
                {
                    ship = GameState.transientBountyShips[GameState.selectedShip];
                }

                // Hand-in is offered only while the inventory holds a completion token. Mark is
                // offered only when a ship is selected whose currentAction is HOLDING_ACTION or 7.
                Sdars.availableActions[Sdars.ACTION_HAND_IN] = InventoryUtil.Contains(Constant.BOUNTY_COMPLETE_TOKEN);
                Sdars.availableActions[Sdars.ACTION_MARK] = GameState.transientBountyShips != null && GameState.transientBountyShips.Count > 0 && ship != null && (ship.currentAction == Constant.HOLDING_ACTION || ship.currentAction == 7);

                switch (Sdars.GetAction(Sdars.ADMINISTRATION_BOUNTIES_MENU))
                {
                    case Sdars.ACTION_HAND_IN:
                        {
                            int amount = InventoryUtil.GetAmount(Constant.BOUNTY_COMPLETE_TOKEN);

                            // Each token pays 5000 chits. For example, 3 tokens add 15000 chits
                            // and all 3 are removed; the message receives both the total and the
                            // count.
                            GameState.chits += amount * 5000;
                            InventoryUtil.Take(Constant.BOUNTY_COMPLETE_TOKEN, (short)amount);

                            ProgramUtil.Message(ProgramState.language.GetText("allApologies", amount * 5000, amount));

                            break;
                        }
                    case Sdars.ACTION_MARK:
                        {
                            Transmission transmission = TransmissionUtil.GetCurrent();

                            // A transmission is sent only when the one currently shown does not
                            // already mention this ship, so repeating the action does not resend
                            // it while that message is up.
                            if (transmission == null || !transmission.text.Contains(ship.name))
                            {
                                // The ship's cosmos coordinates are mapped to a system index, and
                                // -1 means no system was found, in which case nothing is sent.
                                int index = CosmosUtil.FindSystemIndex(ship.cosmosX, ship.cosmosZ);
                                Game.System system = index > -1 ? GameState.systems[index] : null;

                                if (index > -1 && system != null)
                                {
                                    TransmissionUtil.Send(GameState.doggos ? Constant.DOGGO_PORTRAIT : Constant.COOKIE_CUTTER_PORTRAIT, index, ProgramState.language.GetText("bounty" + random.Next(5), ship.name, system.name));
                                }
                            }

                            break;
                        }
                }

                if (input.lKey || input.iKey || input.escapeKey)
                {
                    Leave();
                }
            }
        }
    }
}
