/*
 * Runs a bar. With no conversation open, each frame handles the shop list and then the bar's
 * context menu; with one open, only the conversation keys are handled. A conversation is random
 * patron talk, a recruit offer or a job from Constant.WORK_TYPES. All three share
 * GameState.conversation, conversationCanBeRecruited and jobIndex, and each way of closing a
 * conversation clears all three together. The arcade cabinet and the job offered depend on the sum
 * of the system and entity indices, so a given bar keeps the same cabinet, and its job changes
 * only when entity.varC grows after a completed job. The arcade and spacejack actions reset their
 * minigame before switching GameState.room.
 */
using Game;
using System;

namespace Game
{
    class BarProcessor
    {
        private Beeper beeper;
        private Input input;
        /// <summary>
        /// Drives the choice of patron line, portrait frame and recruit offer in Converse.
        /// </summary>
        private Random random;

        public BarProcessor(Input input, Beeper beeper)
        {
            this.input = input;
            this.beeper = beeper;

            random = new Random();
        }

        /// <summary>
        /// Shop and context handling run only when no conversation is open, so conversation keys
        /// never reach the shop menus.
        /// </summary>
        public void Process(System system, Entity entity)
        {
            if (GameState.conversation == null)
            {
                HandleShop(entity);
                HandleShopContext(system, entity);
            }
            else
            {
                HandleConversation(system, entity);
            }
        }

        private void EnterArcadeCabinet()
        {
            // For example, inSystem 4 and inEntity 3 give 7 % 3 = 1, so room 11 and the maze game.
            // A remainder of 2 enters nothing, and HandleShopContext hides ACTION_ARCADE in that
            // case.
            int machineType = (GameState.inSystem + GameState.inEntity) % 3;

            if (machineType == 0)
            {
                GameState.room = 7;
                MiniGameUtil.ResetRockBlaster();
            }
            else if (machineType == 1)
            {
                GameState.room = 11;
                MiniGameUtil.ResetMazeBase();
            }
        }

        public void Converse(System system, Entity entity)
        {
            bool isPiratePort = EntityUtil.IsPiratePort(system, entity);
            GameState.jobIndex = -1;
            int conversation = random.Next(33);

            byte frame = (byte)random.Next(16);

            if (conversation == 0)
            {
                frame = 4;
            }

            if (conversation != 0 && random.Next(5) == 0) // 1/5 chance to offer a recruit
            {
                // The species is 2, 3 or 4 with equal odds. Pirate ports offer position 10 or 11,
                // and other ports offer one of eight other positions.
                switch (random.Next(3))
                {
                    default:
                    case 0: { GameState.conversationRecruitSpecies = 2; break; }
                    case 1: { GameState.conversationRecruitSpecies = 3; break; }
                    case 2: { GameState.conversationRecruitSpecies = 4; break; }
                }

                if (isPiratePort)
                {
                    switch (random.Next(2))
                    {
                        default:
                        case 0: { GameState.conversationRecruitPosition = 10; break; }
                        case 1: { GameState.conversationRecruitPosition = 11; break; }
                    }
                }
                else
                {
                    switch (random.Next(8))
                    {
                        default:
                        case 0: { GameState.conversationRecruitPosition = 2; break; }
                        case 1: { GameState.conversationRecruitPosition = 3; break; }
                        case 2: { GameState.conversationRecruitPosition = 4; break; }
                        case 3: { GameState.conversationRecruitPosition = 5; break; }
                        case 4: { GameState.conversationRecruitPosition = 7; break; }
                        case 5: { GameState.conversationRecruitPosition = 8; break; }
                        case 6: { GameState.conversationRecruitPosition = 9; break; }
                        case 7: { GameState.conversationRecruitPosition = 13; break; }
                    }
                }

                // The portrait comes from the recruit's species, and the text names the recruit by
                // species and position.
                GameState.conversation = new Transmission(CrewUtil.GetRandomFrame(GameState.conversationRecruitSpecies), -1, -1, -1, -1,
                ProgramState.language.GetText("recruitConversation", CrewUtil.GetName(GameState.conversationRecruitSpecies, GameState.conversationRecruitPosition)));
                // This flag makes HandleConversation treat E as hiring instead of letting T start
                // a new conversation.
                GameState.conversationCanBeRecruited = true;
            }
            else
            {
                // In doggo mode, frames 0 to 3 are shifted by DOGGO_PORTRAIT; for example, frame 2
                // becomes DOGGO_PORTRAIT + 2.
                if (GameState.doggos && (frame >= 0 && frame <= 3))
                {
                    frame = (byte)(Constant.DOGGO_PORTRAIT + frame);
                }

                // One patron line in five is random nonsense instead of the text keyed
                // patronConversation plus the chosen number.
                GameState.conversation = new Transmission(frame, -1, -1, -1, -1, (random.Next(5) == 0) ? LanguageUtil.GetRandomNonsense() : ProgramState.language.GetText("patronConversation" + conversation));
                GameState.conversationCanBeRecruited = false;
            }
        }

        private void ProposeJob(Entity entity)
        {
            // For example, inSystem 2, inEntity 5, varC 1 and 10 work types give 8 % 10 = 8. Each
            // completed job raises varC, so this bar then offers the next type, wrapping at the
            // end.
            int chosenJob = (GameState.inSystem + GameState.inEntity + entity.varC) % Constant.WORK_TYPES.Length;

            WorkOrder work = Constant.WORK_TYPES[chosenJob];

            byte species = work.Species;
            // In doggo mode, species 1 is shown with species 7's portraits.
            if (GameState.doggos && species == 1)
            {
                species = 7;
            }

            byte frame = CrewUtil.GetRandomFrame(species);

            // Fills the {amount}, {resource} and {reward} placeholders of the job text from the
            // work order.
            string speech = ProgramState.language.GetText(work.Speech).Replace("{amount}", work.Quantity.ToString()).Replace("{resource}", ProgramState.language.GetTileName(work.Resource)).Replace("{reward}", work.Reward.ToString());

            // A jobIndex of 0 or more tells HandleConversation that H hands this job in.
            GameState.jobIndex = chosenJob;
            GameState.conversation = new Transmission(frame, -1, -1, -1, -1, speech);
            GameState.conversationCanBeRecruited = false;
        }

        private void HandleConversation(System system, Entity entity)
        {
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                if (GameState.jobIndex > -1)
                {
                    HandleJobConversation(entity);
                }

                if (GameState.conversationCanBeRecruited)
                {
                    if (input.eKey)
                    {
                        // The cost is item 18 counted against RECRUIT_ORACOTS for the offered
                        // position. Unlimited mode skips both the check and the payment.
                        if (InventoryUtil.GetAmount(18) >= Constant.RECRUIT_ORACOTS[GameState.conversationRecruitPosition] || GameState.unlimitedMode)
                        {
                            // If CrewUtil.Add refuses, a crew-full warning is shown and nothing is
                            // taken. The offer closes after either outcome, but stays open when
                            // the player cannot pay.
                            if (CrewUtil.Add(GameState.conversationRecruitSpecies, GameState.conversationRecruitPosition))
                            {
                                beeper.BeepAcknowledge();

                                if (!GameState.unlimitedMode)
                                {
                                    InventoryUtil.Take(18, (short)Constant.RECRUIT_ORACOTS[GameState.conversationRecruitPosition]);
                                }

                                ProgramUtil.Message(ProgramState.language.GetText("recruited", CrewUtil.GetName(GameState.conversationRecruitSpecies, GameState.conversationRecruitPosition), Constant.RECRUIT_ORACOTS[GameState.conversationRecruitPosition]));
                            }
                            else
                            {
                                beeper.BeepError();
                                ProgramUtil.Warn(ProgramState.language.GetText("warnCrewFull"));
                            }

                            GameState.conversation = null;
                            GameState.conversationCanBeRecruited = false;
                        }
                        else
                        {
                            beeper.BeepError();
                            ProgramUtil.Warn(ProgramState.language.GetText("warnOracots"));
                        }
                    }
                }
                else
                {
                    // Without a recruit offer, T replaces the current conversation with a new
                    // random one. Converse also clears jobIndex, so a pending job offer is
                    // dropped.
                    if (input.tKey)
                    {
                        beeper.BeepMessage();
                        Converse(system, entity);
                    }
                }

                // L or Escape closes any conversation and clears all three shared fields.
                if (input.lKey || input.escapeKey)
                {
                    beeper.BeepMessage();
                    GameState.jobIndex = -1;
                    GameState.conversation = null;
                    GameState.conversationCanBeRecruited = false;
                }
            }
        }

        private void HandleJobConversation(Entity entity)
        {
            if (input.hKey)
            {
                WorkOrder work = Constant.WORK_TYPES[GameState.jobIndex];

                byte tile = work.Resource;
                short quantity = work.Quantity;

                // On hand-in, Quantity of Resource is taken and Reward is paid. The entity's
                // rating for work.Faction rises by 50, and varC grows, so ProposeJob picks a
                // different work type next time.
                if (InventoryUtil.GetAmount(tile) >= quantity || GameState.unlimitedMode)
                {
                    beeper.BeepAcknowledge();

                    if (!GameState.unlimitedMode)
                    {
                        InventoryUtil.Take(tile, quantity);
                    }

                    GameState.chits += work.Reward;

                    EntityUtil.ModifyRating(entity, work.Faction, 50);

                    entity.varC++;

                    ProgramUtil.Message(ProgramState.language.GetText("gained", work.Reward));

                    GameState.jobIndex = -1;
                    GameState.conversation = null;
                    GameState.conversationCanBeRecruited = false;
                }
                else
                {
                    beeper.BeepError();
                    ProgramUtil.Warn(ProgramState.language.GetText("cannotHandIn"));
                }
            }
        }

        private void HandleShop(Entity entity)
        {
            // Shop input also needs a current menu; without one, the menuChoice lookup below has
            // nothing to index.
            if (!ProgramState.typing && !ProgramState.keyLock && GameState.currentMenu != null && GameState.conversation == null)
            {
                // Any key clears the item info panel; the info action below can set it again in
                // the same frame.
                if (input.GetAnyKey())
                {
                    GameState.showInfoForTile = -1;
                }

                if (Sdars.GetAction(Sdars.SHOP_LEFT_MENU) == Sdars.SHOP_LEFT_INFO)
                {
                    beeper.BeepAcknowledge();
                    // Shows the info panel for the item at the current menu choice.
                    GameState.showInfoForTile = GameState.currentMenu[GameState.menuChoice].ItemId;
                }

                switch (Sdars.GetAction(Sdars.SHOP_RIGHT_MENU))
                {
                    case Sdars.SHOP_RIGHT_BUY:
                        {
                            ShopUtil.BuyFromShop(entity, beeper);

                            break;
                        }
                    case Sdars.SHOP_RIGHT_SELL:
                        {
                            ShopUtil.SellToShop(entity, beeper);

                            break;
                        }
                }

                switch (Sdars.GetAction(Sdars.VERTICAL_MENU))
                {
                    case Sdars.VERTICAL_MENU_UP:
                        {
                            beeper.BeepMessage();
                            ShopUtil.MoveShopChoiceUp();

                            break;
                        }
                    case Sdars.VERTICAL_MENU_DOWN:
                        {
                            beeper.BeepMessage();
                            ShopUtil.MoveShopChoiceDown();

                            break;
                        }
                }
            }
        }

        private void HandleShopContext(System system, Entity entity)
        {
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                // The arcade is offered only for remainders 0 and 1, the two cases
                // EnterArcadeCabinet handles.
                Sdars.availableActions[Sdars.ACTION_ARCADE] = ((GameState.inSystem + GameState.inEntity) % 3) == 0 || ((GameState.inSystem + GameState.inEntity) % 3) == 1;

                switch (Sdars.GetAction(Sdars.BAR_CONTEXT_MENU))
                {
                    case Sdars.ACTION_ARCADE:
                        {
                            beeper.BeepMessage();
                            EnterArcadeCabinet();

                            break;
                        }
                    case Sdars.ACTION_TALK:
                        {
                            beeper.BeepMessage();
                            Converse(system, entity);

                            break;
                        }
                    case Sdars.ACTION_SPACEJACK:
                        {
                            beeper.BeepMessage();
                            MiniGameUtil.ResetSpacejack();
                            GameState.room = 9;

                            break;
                        }
                    case Sdars.ACTION_WORK:
                        {
                            beeper.BeepMessage();
                            ProposeJob(entity);

                            break;
                        }
                    case Sdars.ACTION_BACK:
                        {
                            beeper.BeepAcknowledge();
                            // This class's Leave does not beep, so the acknowledge is sounded
                            // here.
                            Leave();

                            break;
                        }
                }
            }
        }

        private void Leave()
        {
            // Resets the shop selection to 0 and returns to the ship's default room.
            GameState.menuChoice = 0;
            GameState.room = Constant.ROOM_SHIP_DEFAULT;
        }
    }
}
