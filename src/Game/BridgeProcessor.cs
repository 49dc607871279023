/*
 * Runs one frame of the ship's bridge screen. It reads menu and key input and sends it to one of
 * three places: the view, actions or fleet-order interface, or the self-destruct keypad. After
 * that it advances the bridge's animation and cloud timers. Nearly all the state it reads and
 * changes lives in the static GameState, ProgramState and Sdars objects; the class itself keeps
 * only two timer stamps, a random generator, and the Input and Beeper it was given. Process is the
 * single entry point, and every other method is private and reached from it. Several actions leave
 * a value in the current entity's varB, which later actions read to pick their outcome.
 */
using System;

namespace Game
{
    internal class BridgeProcessor
    {
        /// <summary>
        /// Clock time in milliseconds of the last encounter-animation tick. It starts at zero, so
        /// the first Process call whose clock reads at least ENCOUNTER_TICK runs a tick at once.
        /// </summary>
        private long                       lastEncounterTick;
        /// <summary>
        /// Clock time in milliseconds of the last cloud update, handled the same way as
        /// lastEncounterTick but against CLOUDS_TICK.
        /// </summary>
        private long                       lastCloudsUpdate;
        /// <summary>
        /// Seeded once in the constructor and used only by Grab, for the collectible chance, the
        /// loot-table rolls and the amounts awarded.
        /// </summary>
        private readonly Random            random;
        private Beeper                     beeper;
        private Input                      input;

        /// <summary>
        /// Key flags are read from the given Input and every sound goes through the given Beeper;
        /// neither field is replaced after construction.
        /// </summary>
        public BridgeProcessor(Input input, Beeper beeper)
        {
            this.input  = input;
            this.beeper = beeper;
            random      = new Random();
        }

        public void Process()
        {
            // Time, system and entity are read once here, and the same values go to the action
            // handlers and the timers. The local currentEntity still refers to the object even if
            // an action clears its slot in the system this frame.
            long    currentTime         = ProgramUtil.GetMillis();
            System  currentSystem       = PlayerUtil.GetCurrentSystem();
            Entity  currentEntity       = PlayerUtil.GetCurrentEntity(currentSystem);

            // General controls run before the interface controls, so Dock and the walk-about
            // switch are handled whichever interface is showing, including while self-destruct is
            // armed.
            ProcessGeneralControls();

            //Self-destruct system can only operate in the actions section of the bridge
            Sdars.availableActions[(int) Sdars.ActionIndex.View]    =
            Sdars.availableActions[(int) Sdars.ActionIndex.Actions] =
            Sdars.availableActions[(int) Sdars.ActionIndex.Order]   = !GameState.destructionSystemOn;

            // While the destruct system is on, the interface menus are not read at all and only
            // the code keypad is processed; the three interface-switch buttons were disabled just
            // above in the same frame.
            if (GameState.destructionSystemOn)
            {
                ProcessSelfDestructControls();
            }
            else
            {
                // Each interface reads its own context menu, which is what moves to the next
                // interface; the view interface has no controls beyond that.
                switch (GameState.bridgeInterface)
                {
                    case Constant.VIEW_INTERFACE:
                        ProcessContextControls(Sdars.BRIDGE_STATS_CONTEXT_MENU);

                        break;
                    case Constant.ACTIONS_INTERFACE:
                        ProcessContextControls(Sdars.BRIDGE_ACTIONS_CONTEXT_MENU);
                        ProcessActionControls(currentEntity);

                        break;
                    case Constant.ORDER_INTERFACE:
                        ProcessContextControls(Sdars.BRIDGE_LOCAL_SHIPS_CONTEXT_MENU);
                        ProcessLocalShipsControls(currentSystem);

                        break;
                }
            }

            //Failsafe - return to bridge view if bridge is idle
            if (GameState.lastBridgeMessageTime > -1           &&
                currentTime                     >= GameState.lastBridgeMessageTime + Constant.BRIDGE_XMISSION_IDLE_TIME)
            {
                // A lastBridgeMessageTime of -1 or below skips this check. Otherwise, once
                // BRIDGE_XMISSION_IDLE_TIME milliseconds pass after the last message, the bridge
                // is reset: a message at 10000 with an idle time of 5000 resets from the frame
                // whose clock reads 15000.
                ShipUtil.ResetBridge();
            }

            // Timers run after the actions, so a Ram or Evade started this frame can already be
            // counted down once in this same call if an encounter tick is due.
            ProcessTimers(currentTime, currentEntity);
        }

        /// <summary>
        /// Handles the ways off the bridge, which exist on every interface; everything is skipped
        /// while the player is typing or keys are locked. Each way out checks destructionSystemOn
        /// and shows cannotLeaveDestructOn instead of leaving.
        /// </summary>
        private void ProcessGeneralControls()
        {
            if (!(ProgramState.typing || ProgramState.keyLock))
            {
                // The walk-about button is offered only while the destruct system is off, matching
                // the bKey check below.
                Sdars.availableActions[(int) Sdars.ActionIndex.BridgeToWalkAbout] = !GameState.destructionSystemOn;

                switch (Sdars.GetAction(Sdars.ROOM_GENERAL_MENU))
                {
                    // Dock goes back to the deckplate room through Leave.
                    case (int) Sdars.ActionIndex.Dock:
                        if (GameState.destructionSystemOn)
                        {
                            ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn"));
                        }
                        else
                        {
                            Leave();
                        }

                        break;
                    case (int) Sdars.ActionIndex.BridgeToWalkAbout:
                        GameUtil.Transition(GameState.zoom, Constant.MENU_DEFAULT);

                        break;
                }

                // vKey only produces this warning here; with the destruct system off this method
                // does nothing with it.
                if (input.vKey && GameState.destructionSystemOn)
                {
                    ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn"));
                }

                // bKey is a keyboard route to the same zoom transition as the walk-about button.
                if (input.bKey)
                {
                    if (GameState.destructionSystemOn)
                    {
                        ProgramUtil.Message(ProgramState.language.GetText("cannotLeaveDestructOn"));
                    }
                    else
                    {
                        GameUtil.Transition(GameState.zoom, Constant.MENU_DEFAULT);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the arming keypad while the destruct system is on. oKey aborts at any time. Once
        /// no countdown is running, the letters d, e, a, d must be typed in that order, and
        /// destructionCode counts how many have been accepted. A wrong key neither advances nor
        /// resets the code, so d, x, e still reaches step two. The fourth key starts the countdown,
        /// after which the switch is skipped until the countdown is cleared.
        /// </summary>
        private void ProcessSelfDestructControls()
        {
            if (!ProgramState.keyLock && !ProgramState.typing)
            {
                if (input.oKey)
                {
                    AbortSelfDestruct();
                }

                // A running countdown, anything above zero, blocks code entry; the code only
                // matters before the countdown starts.
                if (GameState.destructionCountdown <= 0)
                {
                    switch (GameState.destructionCode)
                    {
                        case 0:
                            if (input.dKey)
                            {
                                beeper.BeepAcknowledge();
                                GameState.destructionCode++;

                                return;
                            }

                            break;
                        case 1:
                            if (input.eKey)
                            {
                                beeper.BeepAcknowledge();
                                GameState.destructionCode++;

                                return;
                            }

                            break;
                        case 2:
                            if (input.aKey)
                            {
                                beeper.BeepAcknowledge();
                                GameState.destructionCode++;

                                return;
                            }

                            break;
                        case 3:
                            // The final d resets destructionCode to zero through
                            // InitiateSelfDestruct rather than advancing it, so after an abort the
                            // sequence must be typed from the start again.
                            if (input.dKey)
                            {
                                beeper.BeepAcknowledge();
                                
                                InitiateSelfDestruct();
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears all three destruct fields together: it turns the system off, stops any countdown
        /// and discards partial code entry. It then refreshes the interior readout so the old count
        /// is not left showing.
        /// </summary>
        private void AbortSelfDestruct()
        {
            GameState.destructionSystemOn   = false;
            GameState.destructionCountdown  = 0;
            GameState.destructionCode       = 0;

            InteriorUtil.UpdateInteriorCountdownReadout();
        }

        /// <summary>
        /// Starts the countdown from INITIAL_SELF_DESTRUCT_COUNTDOWN but leaves destructionSystemOn
        /// true, so the bridge stays locked to the keypad and, of the keypad keys, only oKey still
        /// acts. Clearing destructionCode means the full code is needed again if the countdown is
        /// aborted.
        /// </summary>
        private void InitiateSelfDestruct()
        {
            GameState.destructionCountdown  = Constant.INITIAL_SELF_DESTRUCT_COUNTDOWN;
            GameState.destructionCode       = 0;

            InteriorUtil.UpdateInteriorCountdownReadout();
        }

        /// <summary>
        /// Shared by the three interfaces, each passing its own context menu. Any of the View,
        /// Actions or Order buttons moves one step along the cycle view, actions, order and back to
        /// view, no matter which button was pressed. SearchOpen starts the ship search instead.
        /// </summary>
        private void ProcessContextControls(SdarsButton[] menu)
        {
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                switch (Sdars.GetAction(menu))
                {
                    case (int) Sdars.ActionIndex.View:
                    case (int) Sdars.ActionIndex.Actions:
                    case (int) Sdars.ActionIndex.Order:
                        // Sdars.Reset is called once per switch, before the interface number
                        // changes.
                        Sdars.Reset();
                        GameState.bridgeInterface++;

                        // The switch sees the already-incremented value, so ResetBridge runs on
                        // arrival at the order interface. When leaving the order interface the
                        // value is one past ORDER_INTERFACE, matches no case, and is wrapped to
                        // view below.
                        switch (GameState.bridgeInterface)
                        {
                            case Constant.VIEW_INTERFACE:
                                break;
                            case Constant.ACTIONS_INTERFACE:
                                //Not switching here let's the player turn the comms off as soon as the transmission ends
                                break;
                            case Constant.ORDER_INTERFACE:
                                ShipUtil.ResetBridge();
                                break;
                        }

                        // Wrapping after the switch keeps the stored interface number between
                        // VIEW_INTERFACE and ORDER_INTERFACE between frames.
                        if (GameState.bridgeInterface > Constant.ORDER_INTERFACE)
                        {
                            GameState.bridgeInterface = Constant.VIEW_INTERFACE;
                        }

                        break;
                    case (int) Sdars.ActionIndex.SearchOpen:
                        InterfaceUtil.InitialiseSearchForShip();

                        break;
                }
            }
        }

        /// <summary>
        /// Runs only on the actions interface. It first sets which action buttons are offered this
        /// frame, then reads the actions menu and passes the chosen action to its handler with the
        /// current entity, which may be null.
        /// </summary>
        private void ProcessActionControls(Entity currentEntity)
        {
            if (!ProgramState.keyLock && !ProgramState.typing)
            {
                // Ram, Back away, Evade and Zap need an entity to be present and bodyAvailable to
                // be set, and Grab also needs the BeamMeUpScotty addon. The other actions'
                // availability is not touched here, so their handlers test for a null entity
                // themselves.
                bool actionAvailable = currentEntity != null && GameState.bodyAvailable;

                Sdars.availableActions[(int) Sdars.ActionIndex.Ram]             = actionAvailable;
                Sdars.availableActions[(int) Sdars.ActionIndex.Backaway]        = actionAvailable;
                Sdars.availableActions[(int) Sdars.ActionIndex.Evade]           = actionAvailable;
                Sdars.availableActions[(int) Sdars.ActionIndex.Zap]             = actionAvailable;

                Sdars.availableActions[(int) Sdars.ActionIndex.GrabResources]   = actionAvailable &&
                                                                                   AttributeUtil.Contains(GameState.addons, (byte) Addon.BeamMeUpScotty);

                switch (Sdars.GetAction(Sdars.BRIDGE_ACTIONS_MENU))
                {
                    case (int) Sdars.ActionIndex.Jam:
                        Jam(currentEntity);

                        break;
                    case (int) Sdars.ActionIndex.Scan:
                        Scan(currentEntity);

                        break;
                    case (int) Sdars.ActionIndex.BeamUp:
                        BeamIn(currentEntity);

                        break;
                    case (int) Sdars.ActionIndex.Ram:
                        PrepareForRam(currentEntity);

                        break;
                    case (int) Sdars.ActionIndex.Backaway:
                        BackAway(currentEntity);

                        break;
                    case (int) Sdars.ActionIndex.Evade:
                        EvasiveManeuvers(currentEntity);

                        break;
                    case (int) Sdars.ActionIndex.Blast:
                        FireFutons(currentEntity);

                        break;
                    case (int) Sdars.ActionIndex.Zap:
                        Zap(currentEntity);

                        break;
                    case (int) Sdars.ActionIndex.GrabResources:
                        Grab(currentEntity);

                        break;
                    case (int) Sdars.ActionIndex.Shields:
                        ToggleShields(currentEntity);

                        break;
                    case (int) Sdars.ActionIndex.Orbit:
                        ToggleParkingOrbit();

                        break;
                    case (int) Sdars.ActionIndex.Dampeners:
                        ToggleDampeners();

                        break;
                    case (int) Sdars.ActionIndex.SelfDestruct:
                        ActivateDestructionSystem();

                        break;
                }
            }
        }

        /// <summary>
        /// Most action handlers follow one pattern. They check that the crew can run the needed
        /// system, or call FlagCannotPerform. On a null entity they report that there is nothing to
        /// act on; otherwise they reply in bridge chat by entity type. Jam speaks on the left side
        /// of the chat, through the crew member returned for JAMMERS.
        /// </summary>
        private void Jam(Entity currentEntity)
        {
            if (ActionUtil.CanPerform(Constant.JAMMERS))
            {
                if (currentEntity == null)
                {
                    ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("nothingToJam"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.JAMMERS));
                }
                else
                {
                    switch (currentEntity.type)
                    {
                        // Ships get no reply and no effect from this action; the same empty
                        // ShipType case recurs in Scan, Ram, Back away and Evade.
                        case EntityType.ShipType:
                            break;
                        case EntityType.RocksType:
                        case EntityType.OreType:
                        case EntityType.HeartType:
                        case EntityType.HuskType:
                        case EntityType.CometType:
                        case EntityType.SporeType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("jamInanimate"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.JAMMERS));

                            break;
                        case EntityType.MoonType:
                        case EntityType.PlanetType:
                        case EntityType.GasGiantType:
                        case EntityType.StationType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("jamLargeObject"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.JAMMERS));

                            break;
                        case EntityType.GuttelusType:
                            // Guttelus rule shared by nearly every action: varB equal to 5 with
                            // shields down ends in the guttelusEat warning and
                            // ShipUtil.Destroy(3). Evading or zapping a guttelus sets varB to 5,
                            // so with shields down a following jam, scan, ram, beam, grab, futons,
                            // zap or evade on it lands here.
                            if (currentEntity.varB == 5 && !GameState.shields)
                            {
                                ProgramUtil.Warn(ProgramState.language.GetText("guttelusEat"));

                                ShipUtil.Destroy(3);
                            }
                            else
                            {
                                ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("jamGuttelus"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.JAMMERS));
                            }

                            break;
                        case EntityType.DrengelusType:
                            // Drengelus actions leave a value in varB that Zap later reads: jam
                            // and ram set 60; scan, evade and futons set 30; back away sets 20;
                            // raising shields sets DRENGELUS_SHIELD_TIMER.
                            currentEntity.varB = 60;
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("jamDrengelus"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.JAMMERS));

                            break;
                    }
                }
            }
            else
            {
                ActionUtil.FlagCannotPerform(beeper);
            }
        }

        /// <summary>
        /// Scan answers on the left side of bridge chat with a description for each entity type;
        /// only the Guttelus and Drengelus cases change any state.
        /// </summary>
        private void Scan(Entity currentEntity)
        {
            if (ActionUtil.CanPerform(Constant.SCANNERS))
            {
                if (currentEntity == null)
                {
                    ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("nothingToScan"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));
                }
                else
                {
                    switch (currentEntity.type)
                    {
                        case EntityType.ShipType:
                            break;
                        case EntityType.RocksType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanRocks"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));

                            break;
                        case EntityType.MoonType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanMoon"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));

                            break;
                        case EntityType.PlanetType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanPlanet"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));

                            break;
                        case EntityType.GasGiantType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanGasGiant"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));

                            break;
                        case EntityType.OreType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanMaterial"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));

                            break;
                        case EntityType.StationType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanStation"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));

                            break;
                        case EntityType.GuttelusType:
                            if (currentEntity.varB == 5 && !GameState.shields)
                            {
                                ProgramUtil.Warn(ProgramState.language.GetText("guttelusEat"));

                                ShipUtil.Destroy(3);
                            }
                            else
                            {
                                ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanGuttelus"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));
                            }

                            break;
                        case EntityType.DrengelusType:
                            // Scanning a Drengelus sets varB to 30, the value for which a
                            // following Zap turns it into a glowing heart; the scan message also
                            // includes varD.
                            currentEntity.varB = 30;
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanDrengelus", currentEntity.varD), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));

                            break;
                        case EntityType.HeartType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanHeart"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));

                            break;
                        case EntityType.HuskType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanHusk"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));

                            break;
                        case EntityType.CometType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanComet"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));

                            break;
                        case EntityType.SporeType:
                            ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("scanSpores"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.SCANNERS));

                            break;
                    }
                }
            }
            else
            {
                ActionUtil.FlagCannotPerform(beeper);
            }
        }

        /// <summary>
        /// Picks up small objects with the tractor system. Besides the tractor check it needs
        /// bodyAvailable and the BeamMeUpScotty addon. Only hearts and husks can be taken; every
        /// other type, a null entity or a missing addon ends in notBeamable.
        /// </summary>
        private void BeamIn(Entity currentEntity)
        {
            if (ActionUtil.CanPerform(Constant.TRACTOR))
            {
                if (currentEntity != null)
                {
                    if (GameState.bodyAvailable && AttributeUtil.Contains(GameState.addons, (byte) Addon.BeamMeUpScotty))
                    {
                        switch (currentEntity.type)
                        {
                            case EntityType.GuttelusType:
                                if (currentEntity.varB == 5 && !GameState.shields)
                                {
                                    ProgramUtil.Warn(ProgramState.language.GetText("guttelusEat"));

                                    ShipUtil.Destroy(3);
                                }
                                else
                                {
                                    ProgramUtil.Message(ProgramState.language.GetText("notBeamable"));
                                }

                                break;
                            case EntityType.DrengelusType:
                                ProgramUtil.Message(ProgramState.language.GetText("notBeamable"));

                                break;
                            case EntityType.HeartType:
                                beeper.BeepAcknowledge();

                                // Clearing the slot at inSystem and inEntity removes the object
                                // from the system; one crystallised heart is then added to the
                                // inventory, and the message reports a count of 1.
                                GameState.systems[GameState.inSystem].entities[GameState.inEntity] = null;
                                ProgramUtil.Message(ProgramState.language.GetText("pickedUp", ProgramState.language.GetTileName(Constant.CRYSTALLISED_HEART), 1));
                                InventoryUtil.Give(Constant.CRYSTALLISED_HEART);

                                break;
                            case EntityType.HuskType:
                                beeper.BeepAcknowledge();

                                GameState.systems[GameState.inSystem].entities[GameState.inEntity] = null;
                                ProgramUtil.Message(ProgramState.language.GetText("pickedUp", ProgramState.language.GetTileName(Constant.CRYSTALLISED_HUSK), 1));
                                InventoryUtil.Give(Constant.CRYSTALLISED_HUSK);

                                break;
                            default:
                                ProgramUtil.Message(ProgramState.language.GetText("notBeamable"));

                                break;
                        }
                    }
                    else
                    {
                        ProgramUtil.Message(ProgramState.language.GetText("notBeamable"));
                    }
                }
                else
                {
                    ProgramUtil.Message(ProgramState.language.GetText("notBeamable"));
                }
            }
            else
            {
                ActionUtil.FlagCannotPerform(beeper);
            }
        }

        /// <summary>
        /// Grab reads currentEntity.type at once with no null test and no crew capability check.
        /// Its button is the one ProcessActionControls enables only for a non-null entity with
        /// bodyAvailable and the BeamMeUpScotty addon. Ore yields loot, hearts and husks are picked
        /// up, and other types get nothingToGrab.
        /// </summary>
        private void Grab(Entity currentEntity)
        {
            switch (currentEntity.type)
            {
                case EntityType.OreType:
                    beeper.BeepAcknowledge();

                    // The ore is removed from the system before either branch below runs, so each
                    // ore grab consumes the node once, whether it yields the collectible or
                    // resources.
                    GameState.systems[GameState.inSystem].entities[GameState.inEntity] = null;

                    // While the guttelus collectible is not yet owned, each ore grab has a
                    // one-in-ten chance to yield it instead of any resources, since
                    // random.Next(10) returns 0 to 9. Once it is owned, every grab goes to the
                    // loot rolls.
                    if (!AttributeUtil.Contains(GameState.collectibles, Constant.GUTTELUS_COLLECTIBLE) && random.Next(10) == 0)
                    {
                        AttributeUtil.Add(GameState.collectibles, Constant.GUTTELUS_COLLECTIBLE);
                        GameUtil.CheckCollectibles();
                        ProgramUtil.Message(ProgramState.language.GetText("collectedCollectible", ProgramState.language.GetTileName(Constant.GUTTELUS_COLLECTIBLE)));
                        GameState.headline = ProgramState.language.GetText("eventCollectible") + currentEntity.name;
                    }
                    else
                    {
                        // text collects one entry per award, each starting with <br/>, and is
                        // passed into the received message; if no roll matches a row, the message
                        // gets an empty list.
                        string text    = "";

                        // ORE_GATHERS_PER_LOAD independent rolls are made, each choosing at most
                        // one row of MATERIAL_LOOT_TABLE, so the same resource can be awarded more
                        // than once per grab.
                        for (int i = 0; i < Constant.ORE_GATHERS_PER_LOAD; i++)
                        {
                            int  roll       = random.Next(Constant.ORE_ROLL_RANGE);
                            byte lowerBound = 0;

                            // Rows are matched by their third column as an upper bound. While
                            // nothing has matched, lowerBound stays 0 and the first row whose
                            // bound exceeds the roll is taken. After a match, lowerBound jumps to
                            // that row's bound, which the roll is below, so no later row can
                            // match. If bounds were 40 then 70, a roll of 55 would skip the first
                            // row and take the second. A roll at or above every bound awards
                            // nothing.
                            for (int j = 0; j < Constant.MATERIAL_LOOT_TABLE.GetLength(0); j++)
                            {
                                if (roll >= lowerBound && roll < Constant.MATERIAL_LOOT_TABLE[j, 2])
                                {
                                    byte   resource    = (byte) Constant.MATERIAL_LOOT_TABLE[j, 0];
                                    // The amount is uniform from 1 to the row's second column
                                    // inclusive, because Random.Next excludes its upper limit: a
                                    // column value of 4 gives 1 to 4. The value is cast through
                                    // byte before being stored as a short.
                                    short  amount      = (byte) random.Next(1, Constant.MATERIAL_LOOT_TABLE[j, 1] + 1);

                                    InventoryUtil.Give(resource, amount);
                                    text += "<br/>" + ProgramState.language.GetTileName(resource) + " (x" + amount + ")";

                                    lowerBound = (byte) Constant.MATERIAL_LOOT_TABLE[j, 2];
                                }
                            }
                        }

                        ProgramUtil.Message(ProgramState.language.GetText("received", text));
                    }

                    break;
                case EntityType.HeartType:
                    beeper.BeepAcknowledge();

                    GameState.systems[GameState.inSystem].entities[GameState.inEntity] = null;
                    ProgramUtil.Message(ProgramState.language.GetText("pickedUp", ProgramState.language.GetTileName(Constant.CRYSTALLISED_HEART), 1));
                    InventoryUtil.Give(Constant.CRYSTALLISED_HEART);

                    break;
                case EntityType.HuskType:
                    beeper.BeepAcknowledge();

                    GameState.systems[GameState.inSystem].entities[GameState.inEntity] = null;
                    ProgramUtil.Message(ProgramState.language.GetText("pickedUp", ProgramState.language.GetTileName(Constant.CRYSTALLISED_HUSK), 1));
                    InventoryUtil.Give(Constant.CRYSTALLISED_HUSK);

                    break;
                case EntityType.GuttelusType:
                    if (currentEntity.varB == 5 && !GameState.shields)
                    {
                        ProgramUtil.Warn(ProgramState.language.GetText("guttelusEat"));

                        ShipUtil.Destroy(3);
                    }
                    else
                    {
                        ProgramUtil.Message(ProgramState.language.GetText("nothingToGrab"));
                    }

                    break;
                default:
                    ProgramUtil.Message(ProgramState.language.GetText("nothingToGrab"));

                    break;
            }
        }

        /// <summary>
        /// Ram replies on the right side of bridge chat. Ore, hearts and husks are destroyed and
        /// the ship still takes the ram's damage. Large bodies only get a refusal, and spores only
        /// get a message.
        /// </summary>
        private void PrepareForRam(Entity currentEntity)
        {
            if (ActionUtil.CanPerform(Constant.BATTERING_RAMS))
            {
                if (currentEntity == null)
                {
                    ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("nothingToRam"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.BATTERING_RAMS));
                }
                else
                {
                    switch (currentEntity.type)
                    {
                        case EntityType.ShipType:
                            break;
                        case EntityType.OreType:
                        case EntityType.HeartType:
                        case EntityType.HuskType:
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("ramMaterials"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.BATTERING_RAMS));
                            // This clears the slot through PlayerUtil.GetCurrentSystem, while
                            // BeamIn and Grab go through GameState.systems; both index it by
                            // GameState.inEntity.
                            PlayerUtil.GetCurrentSystem().entities[GameState.inEntity] = null;
                            Ram();

                            break;
                        case EntityType.RocksType:
                        case EntityType.MoonType:
                        case EntityType.PlanetType:
                        case EntityType.GasGiantType:
                        case EntityType.StationType:
                        case EntityType.CometType:
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("ramLargeObject"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.BATTERING_RAMS));

                            break;
                        case EntityType.GuttelusType:
                            if (currentEntity.varB == 5 && !GameState.shields)
                            {
                                ProgramUtil.Warn(ProgramState.language.GetText("guttelusEat"));

                                ShipUtil.Destroy(3);
                            }
                            else
                            {
                                // varA marks that a tail hit is still available. The first ram
                                // with varA true gets the tail message and clears it; later rams
                                // get the plain message. Each one still calls Ram.
                                if (currentEntity.varA)
                                {
                                    ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("ramGuttelusTail"),
                                                                ActionUtil.GetCrewMemberWhoCanPerform(Constant.BATTERING_RAMS));
                                    currentEntity.varA = false;
                                }
                                else
                                {
                                    ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("ramGuttelus"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.BATTERING_RAMS));
                                }

                                Ram();
                            }

                            break;
                        case EntityType.DrengelusType:
                            // Ramming a Drengelus sets varB to 60, so a Zap before any other
                            // action changes that value gets the zapAttacked outcome.
                            currentEntity.varB = 60;
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("ramDrengelus"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.BATTERING_RAMS));
                            Ram();

                            break;
                        case EntityType.SporeType:
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("ramSpores"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.BATTERING_RAMS));

                            break;
                    }
                }
            }
            else
            {
                ActionUtil.FlagCannotPerform(beeper);
            }
        }

        /// <summary>
        /// Starts the ram animation and applies its cost. Ram lines replace any evasion wobble, the
        /// view is offset by -2 on X and +2 on Y from the screen middle, and encounterCountdown is
        /// set to ENCOUNTER_LENGTH ticks, after which ProcessEncounterTimer recentres the view.
        /// Every call beeps an error and applies one random damage.
        /// </summary>
        private void Ram()
        {
            GameState.drawEvasion            = false;
            GameState.drawRamLines           = true;
            GameState.bridgeDrawOffsetX      = (short) (ProgramState.midScreenX - 2);
            GameState.bridgeDrawOffsetY      = (short) (ProgramState.midScreenY + 2);
            GameState.encounterCountdown     = Constant.ENCOUNTER_LENGTH;
            
            beeper.BeepError();
            ShipUtil.AddRandomDamage(1);
        }

        /// <summary>
        /// Back away answers on the right. For a guttelus it sets varB to 2, which takes it out of
        /// the varB 5 state that lets it eat a shieldless ship.
        /// </summary>
        private void BackAway(Entity currentEntity)
        {
            if (ActionUtil.CanPerform(Constant.THRUSTERS))
            {
                if (currentEntity == null)
                {
                    ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("nothingToBackAway"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.THRUSTERS));
                }
                else
                {
                    switch (currentEntity.type)
                    {
                        case EntityType.ShipType:
                            break;
                        case EntityType.OreType:
                        case EntityType.HeartType:
                        case EntityType.HuskType:
                        case EntityType.SporeType:
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("backAwayMaterials"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.THRUSTERS));

                            break;
                        case EntityType.RocksType:
                        case EntityType.MoonType:
                        case EntityType.PlanetType:
                        case EntityType.GasGiantType:
                        case EntityType.StationType:
                        case EntityType.CometType:
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("backAwayLargeObject"),
                                                        ActionUtil.GetCrewMemberWhoCanPerform(Constant.THRUSTERS));

                            break;
                        case EntityType.GuttelusType:
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("backAwayGuttelus"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.THRUSTERS));
                            currentEntity.varB = 2;

                            break;
                        case EntityType.DrengelusType:
                            currentEntity.varB = 20;
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("backAwayDrengelus"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.THRUSTERS));

                            // The seed grab needs the BeamMeUpScotty addon and neither Drengelus
                            // seeds nor an inert Drengelus already held, so repeated back-aways
                            // give seeds only while neither is in the inventory. Its line goes on
                            // the left side, spoken by the thrusters crew member.
                            if (AttributeUtil.Contains(GameState.addons, (byte) Addon.BeamMeUpScotty) &&
                                !InventoryUtil.Contains(Constant.DRENGELUS_SEEDS)                     &&
                                !InventoryUtil.Contains(Constant.INERT_DRENGELUS))
                            {
                                ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("drengSeedGrab"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.THRUSTERS));
                                InventoryUtil.Give(Constant.DRENGELUS_SEEDS);
                            }

                            break;
                    }
                }
            }
            else
            {
                ActionUtil.FlagCannotPerform(beeper);
            }
        }

        /// <summary>
        /// Static small objects get evadeStatic and large or drifting bodies get evadeLargeObject.
        /// Only a guttelus or a Drengelus starts the evasion animation through Evade.
        /// </summary>
        private void EvasiveManeuvers(Entity currentEntity)
        {
            if (ActionUtil.CanPerform(Constant.VIDEROD_THRUSTERS))
            {
                if (currentEntity == null)
                {
                    ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("nothingToEvade"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.VIDEROD_THRUSTERS));
                }
                else
                {
                    switch (currentEntity.type)
                    {
                        case EntityType.ShipType:
                            break;
                        case EntityType.RocksType:
                        case EntityType.OreType:
                        case EntityType.StationType:
                        case EntityType.HeartType:
                        case EntityType.HuskType:
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("evadeStatic"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.VIDEROD_THRUSTERS));

                            break;
                        case EntityType.MoonType:
                        case EntityType.PlanetType:
                        case EntityType.GasGiantType:
                        case EntityType.CometType:
                        case EntityType.SporeType:
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("evadeLargeObject"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.VIDEROD_THRUSTERS));

                            break;
                        case EntityType.GuttelusType:
                            if (currentEntity.varB == 5 && !GameState.shields)
                            {
                                ProgramUtil.Warn(ProgramState.language.GetText("guttelusEat"));

                                ShipUtil.Destroy(3);
                            }
                            else
                            {
                                // Evading a guttelus sets varB to 5. From then on, with shields
                                // down, the next jam, scan, ram, beam, grab, futons, zap or evade
                                // on it destroys the ship, unless Back away first sets varB to 2.
                                currentEntity.varB = 5;
                                Evade();
                            }

                            break;
                        case EntityType.DrengelusType:
                            currentEntity.varB = 30;
                            Evade();

                            break;
                    }
                }
            }
            else
            {
                ActionUtil.FlagCannotPerform(beeper);
            }
        }

        /// <summary>
        /// Evasion lasts four times as many ticks as a ram, ENCOUNTER_LENGTH * 4, and each
        /// encounter tick moves the wobble angle on by 18. Ram lines are switched off so only one
        /// of the two animations is flagged to draw.
        /// </summary>
        private void Evade()
        {
            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("evadeObject"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.VIDEROD_THRUSTERS));
            GameState.drawRamLines       = false;
            GameState.drawEvasion        = true;
            GameState.encounterCountdown = Constant.ENCOUNTER_LENGTH * 4;
        }
        
        /// <summary>
        /// Firing futons is rate-limited by lastFutonJoke. A press more than NO_SPAM_PERIOD ms
        /// after the previous press gets futonsFired; anything sooner gets noFutonsFired. The stamp
        /// updates on every press, blocked or not, so repeated presses inside the period keep the
        /// block going. With a period of 3000, presses at 10000, 12000 and 14000 give fired, not
        /// fired, not fired, and a press at 18000 fires again.
        /// </summary>
        private void FireFutons(Entity currentEntity)
        {
            if (ActionUtil.CanPerform(Constant.FUTON_LAUNCHERS))
            {
                long millis = ProgramUtil.GetMillis();

                if (millis > GameState.lastFutonJoke + Constant.NO_SPAM_PERIOD)
                {
                    // Entity effects only happen on an unblocked press; a null entity gets just
                    // the message.
                    if (currentEntity != null)
                    {
                        switch (currentEntity.type)
                        {
                            case EntityType.GuttelusType:
                                if (currentEntity.varB == 5 && !GameState.shields)
                                {
                                    ProgramUtil.Warn(ProgramState.language.GetText("guttelusEat"));

                                    ShipUtil.Destroy(3);
                                }

                                break;
                            case EntityType.DrengelusType:
                                // Futons set a Drengelus's varB to 30, the state in which Zap
                                // produces a heart.
                                currentEntity.varB = 30;

                                break;
                        }
                    }

                    ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("futonsFired"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.FUTON_LAUNCHERS));
                }
                else
                {
                    ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("noFutonsFired"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.FUTON_LAUNCHERS));
                }

                GameState.lastFutonJoke = millis;
            }
            else
            {
                ActionUtil.FlagCannotPerform(beeper);
            }
        }

        /// <summary>
        /// Zap destroys ore, hearts, husks and spores outright, pulls a tooth from a guttelus, and
        /// resolves a Drengelus according to the varB left by earlier actions. A null entity gets
        /// no reply at all. Other types get zapNoEffect through the default case, whose position
        /// among the cases does not affect matching.
        /// </summary>
        private void Zap(Entity currentEntity)
        {
            if (ActionUtil.CanPerform(Constant.WEAPON_ARRAY))
            {
                if (currentEntity != null)
                {
                    switch (currentEntity.type)
                    {
                        case EntityType.OreType:
                        case EntityType.HeartType:
                        case EntityType.HuskType:
                        case EntityType.SporeType:
                            PlayerUtil.GetCurrentSystem().entities[GameState.inEntity] = null;
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("zapDestroy"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.WEAPON_ARRAY));

                            break;
                        default:
                            ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("zapNoEffect"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.WEAPON_ARRAY));

                            break;
                        case EntityType.GuttelusType:
                            if (currentEntity.varB == 5 && !GameState.shields)
                            {
                                ProgramUtil.Warn(ProgramState.language.GetText("guttelusEat"));

                                ShipUtil.Destroy(3);
                            }
                            else
                            {
                                // varC counts teeth. Each zap that removes one also sets varB to
                                // 5, so a guttelus with three teeth can lose a tooth three times,
                                // and each of those zaps leaves it ready to eat a shieldless ship
                                // on the next action.
                                if (currentEntity.varC > 0)
                                {
                                    currentEntity.varB = 5;

                                    currentEntity.varC--;

                                    ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("guttelusToothLoss"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.WEAPON_ARRAY));
                                }
                                else
                                {
                                    ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("guttelusNoTeeth"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.WEAPON_ARRAY));
                                }
                            }

                            break;
                        case EntityType.DrengelusType:
                            // A varB of 30, after scan, evade or futons, replaces the Drengelus
                            // with a heart entity at the same distance and angle, sends
                            // primeDirective2 and adds PRIME_DIRECTIVE_BREACH_FINE. A varB of 60,
                            // after jam or ram, removes it and plays the ram animation. Any other
                            // value removes it, transmits and fines.
                            if (currentEntity.varB == 30)
                            {
                                // The replacement is an ordinary HeartType entity, so it can then
                                // be beamed up or grabbed like any other heart.
                                PlayerUtil.GetCurrentSystem().entities[GameState.inEntity] = new Entity(ProgramState.language.GetText("glowingHeart"), EntityType.HeartType, 0, currentEntity.distance, currentEntity.angle);
                                ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("zapHeart"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.WEAPON_ARRAY));

                                // The portrait depends on the doggos flag, and the transmission is
                                // tied to the current system and entity index.
                                TransmissionUtil.Send(GameState.doggos ? Constant.DOGGO_PORTRAIT : Constant.COOKIE_CUTTER_PORTRAIT, GameState.inSystem, GameState.inEntity, ProgramState.language.GetText("primeDirective2"));
                                GameState.fine += Constant.PRIME_DIRECTIVE_BREACH_FINE;
                            }
                            else if (currentEntity.varB == 60)
                            {
                                PlayerUtil.GetCurrentSystem().entities[GameState.inEntity] = null;
                                ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("zapAttacked"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.WEAPON_ARRAY));

                                // These lines repeat Ram's animation setup, but the error beep and
                                // damage come only when shields are down, whereas Ram applies them
                                // every time.
                                GameState.drawEvasion        = false;
                                GameState.drawRamLines       = true;
                                GameState.bridgeDrawOffsetX  = (short) (ProgramState.midScreenX - 2);
                                GameState.bridgeDrawOffsetY  = (short) (ProgramState.midScreenY + 2);
                                GameState.encounterCountdown = Constant.ENCOUNTER_LENGTH;

                                if (!GameState.shields)
                                {
                                    beeper.BeepError();
                                    ShipUtil.AddRandomDamage(1);
                                }
                            }
                            else
                            {
                                PlayerUtil.GetCurrentSystem().entities[GameState.inEntity] = null;
                                ShipUtil.AddRightBridgeChat(ProgramState.language.GetText("zapDestroy"), ActionUtil.GetCrewMemberWhoCanPerform(Constant.WEAPON_ARRAY));
                                TransmissionUtil.Send(GameState.doggos ? Constant.DOGGO_PORTRAIT : Constant.COOKIE_CUTTER_PORTRAIT, GameState.inSystem, GameState.inEntity, ProgramState.language.GetText("primeDirective2"));
                                GameState.fine += Constant.PRIME_DIRECTIVE_BREACH_FINE;
                            }

                            break;
                    }
                }
            }
            else
            {
                ActionUtil.FlagCannotPerform(beeper);
            }
        }

        /// <summary>
        /// Shields toggle without any crew capability check and with no sound. Raising them while
        /// at a Drengelus sets its varB to DRENGELUS_SHIELD_TIMER; lowering them changes no entity.
        /// The guttelus eat rule and the Drengelus zap damage elsewhere in this class both read
        /// GameState.shields.
        /// </summary>
        private void ToggleShields(Entity currentEntity)
        {
            GameState.shields = !GameState.shields;

            if (GameState.shields && currentEntity != null)
            {
                switch (currentEntity.type)
                {
                    case EntityType.GuttelusType:
                        if (currentEntity.varB == 5 && !GameState.shields)
                        {
                            ProgramUtil.Warn(ProgramState.language.GetText("guttelusEat"));

                            ShipUtil.Destroy(3);
                        }

                        break;
                    case EntityType.DrengelusType:
                        currentEntity.varB = Constant.DRENGELUS_SHIELD_TIMER;

                        break;
                }
            }
        }

        /// <summary>
        /// Parking orbit is a flag toggle guarded by GRAVITY_CONTROLS; this method only flips the
        /// flag or reports that the crew cannot do it.
        /// </summary>
        private void ToggleParkingOrbit()
        {
            if (ActionUtil.CanPerform(Constant.GRAVITY_CONTROLS))
            {
                GameState.parkingOrbit = !GameState.parkingOrbit;
            }
            else
            {
                ActionUtil.FlagCannotPerform(beeper);
            }
        }

        /// <summary>
        /// Dampeners are a flag toggle guarded by INERTIA_CONTROLS, handled the same way as the
        /// parking orbit.
        /// </summary>
        private void ToggleDampeners()
        {
            if (ActionUtil.CanPerform(Constant.INERTIA_CONTROLS))
            {
                GameState.dampeners = !GameState.dampeners;
            }
            else
            {
                ActionUtil.FlagCannotPerform(beeper);
            }
        }

        /// <summary>
        /// Only arms the keypad. Setting destructionSystemOn makes Process send input to
        /// ProcessSelfDestructControls from the next frame and blocks every way off the bridge. No
        /// countdown starts until the code is entered.
        /// </summary>
        private void ActivateDestructionSystem()
        {
            if (ActionUtil.CanPerform(Constant.SELF_DESTRUCT_SYSTEM))
            {
                GameState.destructionSystemOn = true;
            }
            else
            {
                ActionUtil.FlagCannotPerform(beeper);
            }
        }

        /// <summary>
        /// Drives the order interface for the ships in GameState.transientSystemShips. Up and Down
        /// pick the ship, with wraparound, and OrderUp and OrderDown pick one of its orders. The
        /// remaining buttons depend on faction: own ships get order editing, others get Hail and
        /// Buy. Nothing runs when the list is null or empty.
        /// </summary>
        private void ProcessLocalShipsControls(System system)
        {
            if (!ProgramState.keyLock && !ProgramState.typing)
            {
                if (GameState.transientSystemShips != null && GameState.transientSystemShips.Count > 0)
                {
                    switch (Sdars.GetAction(Sdars.VERTICAL_MENU))
                    {
                        // Changing ship beeps, sets transmission static to run STATIC_LENGTH ms
                        // from now, and resets the selected order to the first, since the old
                        // index belonged to another ship's list. Selection wraps: with 4 ships, Up
                        // from 0 goes to 3 and Down from 3 goes to 0.
                        case (int) Sdars.ActionIndex.Up:
                            beeper.BeepMessage();
                            GameState.transmissionStaticUpdate = ProgramUtil.GetMillis() + Constant.STATIC_LENGTH;

                            GameState.selectedOrder = 0;

                            if (GameState.selectedShip > 0)
                            {
                                GameState.selectedShip--;
                            }
                            else
                            {
                                GameState.selectedShip = GameState.transientSystemShips.Count - 1;
                            }
                            
                            Sdars.Reset();

                            break;
                        case (int) Sdars.ActionIndex.Down:
                            beeper.BeepMessage();
                            GameState.transmissionStaticUpdate = ProgramUtil.GetMillis() + Constant.STATIC_LENGTH;

                            GameState.selectedOrder = 0;

                            if (GameState.selectedShip < GameState.transientSystemShips.Count - 1)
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

                    // The ship is indexed by GameState.selectedShip as stored, so that value must
                    // stay below the list's count; the wrap logic above keeps an in-range value in
                    // range.
                    Ship selectedShip = GameState.transientSystemShips[GameState.selectedShip];

                    if (selectedShip != null)
                    {
                        // Order selection is frozen while a transmission window is open.
                        if (!GameState.transmissionsOpen)
                        {
                            switch (Sdars.GetAction(Sdars.CTRL_VERTICAL_MENU))
                            {
                                case (int) Sdars.ActionIndex.OrderUp:
                                    beeper.BeepMessage();

                                    if (GameState.selectedOrder > 0)
                                    {
                                        GameState.selectedOrder--;
                                    }
                                    else
                                    {
                                        // Wraps to the last order: with 3 orders, OrderUp from 0
                                        // gives 2. With no orders, Math.Max keeps the selection at
                                        // 0 instead of -1.
                                        GameState.selectedOrder = Math.Max(0, selectedShip.orders.Count - 1);
                                    }

                                    break;
                                case (int) Sdars.ActionIndex.OrderDown:
                                    beeper.BeepMessage();

                                    // With no orders, Count - 1 is -1, so the test fails and the
                                    // selection stays at 0.
                                    if (GameState.selectedOrder < selectedShip.orders.Count - 1)
                                    {
                                        GameState.selectedOrder++;
                                    }
                                    else
                                    {
                                        GameState.selectedOrder = 0;
                                    }

                                    break;
                            }
                        }

                        if (selectedShip.faction == FactionType.Mine)
                        {
                            // New and moved orders use the player's current entity and tile, so
                            // both buttons need the player inside an entity (inEntity above -1) at
                            // HALF_MILE zoom. OrderHere edits an existing order and so also needs
                            // HasOrders.
                            Sdars.availableActions[(int) Sdars.ActionIndex.AddOrderAfter] = GameState.inEntity > -1 && GameState.zoom == Constant.HALF_MILE;
                            Sdars.availableActions[(int) Sdars.ActionIndex.OrderHere]     = GameState.inEntity > -1 && GameState.zoom == Constant.HALF_MILE && selectedShip.HasOrders();

                            switch (Sdars.GetAction(Sdars.BRIDGE_FLEET_MANAGEMENT_FRIEND_LEFT_MENU))
                            {
                                case (int) Sdars.ActionIndex.AddOrderAfter:
                                    AddOrderAfterCurrentOrder(selectedShip);
                                    break;
                                case (int) Sdars.ActionIndex.OrderHere:
                                    SetCurrentOrderHere(selectedShip);
                                    break;
                                case (int) Sdars.ActionIndex.Warnings:
                                    selectedShip.warnings = !selectedShip.warnings;
                                    break;
                            }

                            switch (Sdars.GetAction(Sdars.BRIDGE_FLEET_MANAGEMENT_FRIEND_RIGHT_MENU))
                            {
                                case (int) Sdars.ActionIndex.DeleteOrder:
                                    DeleteCurrentOrder(selectedShip);
                                    break;
                                case (int) Sdars.ActionIndex.OrderType:
                                    ChangeOrderType(selectedShip);
                                    break;
                                case (int) Sdars.ActionIndex.OrderSwitch:
                                    selectedShip.active = !selectedShip.active;
                                    break;
                            }
                        }
                        else
                        {
                            // Hail and Buy are offered only while the SHIP_HAILER entry of
                            // shipComponents is false.
                            Sdars.availableActions[(int) Sdars.ActionIndex.Hail] = !GameState.shipComponents[Constant.SHIP_HAILER];
                            Sdars.availableActions[(int) Sdars.ActionIndex.Buy]  = !GameState.shipComponents[Constant.SHIP_HAILER];

                            switch (Sdars.GetAction(Sdars.BRIDGE_FLEET_MANAGEMENT_NON_FRIEND_LEFT_MENU))
                            {
                                case (int) Sdars.ActionIndex.Hail:
                                    Hail(system, selectedShip);

                                    break;
                                case (int) Sdars.ActionIndex.Buy:
                                    Buy(selectedShip);

                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each order is a five-element array: system index, entity index, tile X, tile Z and order
        /// type, here the player's position with NAVIGATION_ORDER. It goes just after the selected
        /// order, or at index 0 for an empty list, and the selection moves onto it when the list
        /// already had orders. With 2 orders and order 0 selected, it is inserted at 1 and the
        /// selection becomes 1.
        /// </summary>
        private void AddOrderAfterCurrentOrder(Ship ship)
        {
            beeper.BeepAcknowledge();
            ship.orders.Insert(ship.orders.Count > 0 ? GameState.selectedOrder + 1 : 0, new[] {GameState.inSystem, GameState.inEntity, GameState.transientPlayerTileX, GameState.transientPlayerTileZ, Constant.NAVIGATION_ORDER});
            
            if (ship.orders.Count > 1)
            {
                GameState.selectedOrder++;
            }
        }

        /// <summary>
        /// Removes the selected order if the index is valid, then moves the selection back one and
        /// clamps it into the shortened list. ship.orderIndex is set to 0 on every call, even when
        /// nothing is removed. With 3 orders and order 2 selected, 2 orders remain and the
        /// selection becomes 1; deleting the only order leaves an empty list with selection 0.
        /// </summary>
        private void DeleteCurrentOrder(Ship ship)
        {
            beeper.BeepAcknowledge();

            ship.orderIndex = 0;

            if (GameState.selectedOrder < ship.orders.Count)
            {
                ship.orders.RemoveAt(GameState.selectedOrder);
            }

            if (GameState.selectedOrder > 0)
            {
                GameState.selectedOrder--;
            }

            if (GameState.selectedOrder < 0)
            {
                GameState.selectedOrder = 0;
            }

            if (ship.orders.Count > 0)
            {
                if (GameState.selectedOrder > (ship.orders.Count - 1))
                {
                    GameState.selectedOrder = ship.orders.Count - 1;
                }
            }
            else
            {
                GameState.selectedOrder = 0;
            }
        }

        /// <summary>
        /// Moves the selected order to the player's current system, entity and tile, keeping its
        /// type in element 4. It indexes the orders directly, which matches the button being
        /// enabled only when HasOrders is true.
        /// </summary>
        private void SetCurrentOrderHere(Ship ship)
        {
            beeper.BeepAcknowledge();

            ship.orders[GameState.selectedOrder][0] = GameState.inSystem;
            ship.orders[GameState.selectedOrder][1] = GameState.inEntity;
            ship.orders[GameState.selectedOrder][2] = GameState.transientPlayerTileX;
            ship.orders[GameState.selectedOrder][3] = GameState.transientPlayerTileZ;
        }

        /// <summary>
        /// Cycles element 4 of the selected order up one type at a time until EVADE_ORDER, then
        /// back to NAVIGATION_ORDER. A ship without orders returns early with no beep.
        /// </summary>
        private void ChangeOrderType(Ship ship)
        {
            if (!ship.HasOrders())
            {
                return;
            }

            beeper.BeepAcknowledge();

            if (ship.orders[GameState.selectedOrder][4] < Constant.EVADE_ORDER)
            {
                ship.orders[GameState.selectedOrder][4]++;
            }
            else
            {
                ship.orders[GameState.selectedOrder][4] = Constant.NAVIGATION_ORDER;
            }
        }

        /// <summary>
        /// Picks a transmission by faction. Ordinary and bounty ships give a tip, pirates get the
        /// bounty or clue exchange, and own ships get nothing. The ship's transientIndex is removed
        /// from bounties after every hail, even to own ships. The pirate branch checks bounties
        /// before this removal, so the bounty is paid on the same hail that removes it.
        /// </summary>
        private void Hail(System system, Ship ship)
        {
            switch (ship.faction)
            {
                case FactionType.Unsociable:
                case FactionType.Avoidant:
                case FactionType.Neutral:
                case FactionType.Bounty:
                    GenerateRandomShipTransmission(system, ship);
                    
                    break;
                case FactionType.Mine:
                    break;
                case FactionType.Pirate:
                    GeneratePirateTransmission(system, ship);

                    break;
            }

            GameState.bounties.Remove(ship.transientIndex);
        }

        /// <summary>
        /// The tip is fixed per ship by transientIndex modulo 6. Values 0 to 3 describe a resource
        /// in the neighbouring system to the n, e, s or w, and 4 and 5 mention a guttelus or a
        /// Drengelus. A ship with index 9 gives 9 % 6 = 3, the west neighbour. C# keeps the
        /// dividend's sign, so a negative index gives a negative remainder and no case runs.
        /// </summary>
        private void GenerateRandomShipTransmission(System system, Ship ship)
        {
            switch (ship.transientIndex % 6)
            {
                case 0:
                    GenerateResourceTransmission(system.n, ship);
                    break;
                case 1:
                    GenerateResourceTransmission(system.e, ship);
                    break;
                case 2:
                    GenerateResourceTransmission(system.s, ship);
                    break;
                case 3:
                    GenerateResourceTransmission(system.w, ship);
                    break;
                case 4:
                    Transmission current = TransmissionUtil.GetCurrent();
                    string       text    = ProgramState.language.GetText("pilotTransmissionGuttelus", ship.name);

                    // Each send is skipped when the current transmission already shows the same
                    // text, along with its chat line, so hailing the same ship again does not
                    // repeat the message.
                    if (current == null || !current.text.Equals(text))
                    {
                        ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("hailedTransmission"), 0);
                        TransmissionUtil.Send(CrewUtil.GetPortraitFrame(ship.species), GameState.inSystem, text);
                    }
                    
                    break;
                case 5:
                    current = TransmissionUtil.GetCurrent();
                    text    = ProgramState.language.GetText("pilotTransmissionDrengelus", ship.name);

                    if (current == null || !current.text.Equals(text))
                    {
                        ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("hailedTransmission"), 0);
                        TransmissionUtil.Send(CrewUtil.GetPortraitFrame(ship.species), GameState.inSystem, text);
                    }

                    break;
            }
        }

        /// <summary>
        /// A systemIndex of -1 or below means no neighbour in that direction. The entity is chosen
        /// as transientIndex modulo the entity count, so a ship always names the same body: index 7
        /// with 5 entities gives entity 2. Only rocks, moons, planets, gas giants, stations and
        /// comets are searched. Any failure, including a body with no raw tile, falls through to
        /// the no-resource message sent from the current system.
        /// </summary>
        private void GenerateResourceTransmission(int systemIndex, Ship ship)
        {
            if (systemIndex > -1)
            {
                System system = GameState.systems[systemIndex];

                if (system.entities != null && system.entities.Length > 0)
                {
                    int    entityIndex = ship.transientIndex % system.entities.Length;
                    Entity entity      = system.entities[entityIndex];

                    if (entity != null)
                    {
                        switch (entity.type)
                        {
                            case EntityType.RocksType:
                            case EntityType.MoonType:
                            case EntityType.PlanetType:
                            case EntityType.GasGiantType:
                            case EntityType.StationType:
                            case EntityType.CometType:
                                byte resource = FindRawResource(entity);

                                if (resource > 0)
                                {
                                    string   text    = ProgramState.language.GetText("pilotTransmissionResource", ship.name, ProgramState.language.GetTileName(resource), entity.name, system.name);
                                    Transmission current = TransmissionUtil.GetCurrent();

                                    if (current == null || !current.text.Equals(text))
                                    {
                                        ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("hailedTransmission"), 0);
                                        // This transmission carries the neighbour's system and
                                        // entity indices, unlike the fallback below, which passes
                                        // only the current system.
                                        TransmissionUtil.Send(CrewUtil.GetPortraitFrame(ship.species), systemIndex, entityIndex, text);
                                    }

                                    return;
                                }

                                break;
                        }
                    }
                }
            }

            string noResourceText            = ProgramState.language.GetText("pilotTransmissionNoResource", ship.name);
            Transmission currentTransmission = TransmissionUtil.GetCurrent();

            if (currentTransmission == null || !currentTransmission.text.Equals(noResourceText))
            {
                ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("hailedTransmission"), 0);
                TransmissionUtil.Send(CrewUtil.GetPortraitFrame(ship.species), GameState.inSystem, noResourceText);
            }
        }

        /// <summary>
        /// Returns the first ground tile whose value lies strictly between FirstBuiltInTile and
        /// FirstVerticesTile, or 0 when none does, which the caller treats as no resource. The grid
        /// is scanned in four passes by coordinate parity: even X with even Z, odd X with even Z,
        /// even X with odd Z, then odd X with odd Z. Each cell is visited once, but an
        /// every-other-cell sample comes first: on a 4 by 4 area the first pass checks (0,0),
        /// (0,2), (2,0) and (2,2).
        /// </summary>
        private byte FindRawResource(Entity entity)
        {
            int w = entity.GetEditableWidth();
            int d = entity.GetEditableDepth();

            for (int x = 0; x < w; x += 2)
            {
                for (int z = 0; z < d; z += 2)
                {
                    byte resource = entity.GetGroundRaw(x, z);

                    if (resource > TileType.FirstBuiltInTile && resource < TileType.FirstVerticesTile)
                    {
                        return resource;
                    }
                }
            }

            for (int x = 1; x < w; x += 2)
            {
                for (int z = 0; z < d; z += 2)
                {
                    byte resource = entity.GetGroundRaw(x, z);

                    if (resource > TileType.FirstBuiltInTile && resource < TileType.FirstVerticesTile)
                    {
                        return resource;
                    }
                }
            }
            for (int x = 0; x < w; x += 2)
            {
                for (int z = 1; z < d; z += 2)
                {
                    byte resource = entity.GetGroundRaw(x, z);

                    if (resource > TileType.FirstBuiltInTile && resource < TileType.FirstVerticesTile)
                    {
                        return resource;
                    }
                }
            }

            for (int x = 1; x < w; x += 2)
            {
                for (int z = 1; z < d; z += 2)
                {
                    byte resource = entity.GetGroundRaw(x, z);

                    if (resource > TileType.FirstBuiltInTile && resource < TileType.FirstVerticesTile)
                    {
                        return resource;
                    }
                }
            }

            return 0;

        }

        /// <summary>
        /// A pirate listed in bounties apologises, hands over BOUNTY_COMPLETE_TOKEN, becomes
        /// FactionType.Bounty and sets the headline. That branch has no duplicate check, but the
        /// faction change and Hail's removal from bounties keep it from running twice for one ship.
        /// Other pirates give the pirateClue, skipped if it is already the current transmission.
        /// </summary>
        private void GeneratePirateTransmission(System system, Ship ship)
        {
            Transmission current = TransmissionUtil.GetCurrent();

            if (GameState.bounties.Contains(ship.transientIndex))
            {
                ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("hailedTransmission"), 0);
                TransmissionUtil.Send(CrewUtil.GetPortraitFrame(ship.species), ProgramState.language.GetText("bountyApology"));

                InventoryUtil.Give(Constant.BOUNTY_COMPLETE_TOKEN);
                ship.faction = FactionType.Bounty;
                GameState.headline = ProgramState.language.GetText("eventBounty") + system.name + ProgramState.language.GetText("eventSystem");
            }
            else
            {
                string text = ProgramState.language.GetText("pirateClue");

                if (current == null || !current.text.Equals(text))
                {
                    ShipUtil.AddLeftBridgeChat(ProgramState.language.GetText("hailedTransmission"), 0);
                    TransmissionUtil.Send(CrewUtil.GetPortraitFrame(ship.species), text);

                    //Handle the fact we are expecting a story point, but due to random tables they've strayed from the path
                    if (GameState.storyPoint == StoryConstant.INTRO_COMPLETE)
                    {
                        // Only INTRO_COMPLETE is moved on to LOOKING_FOR_PIRATE_STATION; any other
                        // story point is left unchanged.
                        GameState.storyPoint = StoryConstant.LOOKING_FOR_PIRATE_STATION;
                    }
                }
            }
        }

        /// <summary>
        /// Pirates cost PIRATE_COST. Ships of the mode's own crew species, Doggo when doggos is set
        /// and Iskelbian otherwise, cost ISKELBIAN_COST, and any other ship costs BASIC_COST.
        /// Unlimited mode skips both the funds check and the charge. A successful buy makes the
        /// ship FactionType.Mine, so from the next frame it shows the order-editing menus instead
        /// of Hail and Buy.
        /// </summary>
        private void Buy(Ship ship)
        {
            int cost = ship.faction == FactionType.Pirate ? Constant.PIRATE_COST
                       : ship.species == (GameState.doggos ? CrewSpecies.Doggo : CrewSpecies.Iskelbian) ? Constant.ISKELBIAN_COST : Constant.BASIC_COST;
            
            // Chits exactly equal to the cost are enough, and the balance then drops to 0.
            if (GameState.chits < cost && !GameState.unlimitedMode)
            {
                beeper.BeepError();
                ProgramUtil.Warn(ProgramState.language.GetText("noFunds"));
            }
            else
            {
                beeper.BeepAcknowledge();

                if (!GameState.unlimitedMode)
                {
                    GameState.chits -= cost;
                }
                
                ship.faction = FactionType.Mine;
                ProgramUtil.Message(ProgramState.language.GetText("shipBought", ship.name));
            }
        }

        /// <summary>
        /// The two timers are independent, each comparing the clock with its own last-run field.
        /// </summary>
        private void ProcessTimers(long currentTime, Entity entity)
        {
            ProcessEncounterTimer(currentTime);
            ProcessCloudsTimer(entity, currentTime);
        }
        
        /// <summary>
        /// Advances the ram and evasion animations once per ENCOUNTER_TICK ms. While
        /// encounterCountdown is above zero it drops by one per tick and moves the evasion wobble
        /// if that is on. At zero it clears the ram lines and recentres the view on every later
        /// tick. The stamp is set to the current time rather than advanced by one tick, so a long
        /// gap counts once: with a 100 ms tick, a 350 ms stall still decrements once.
        /// </summary>
        private void ProcessEncounterTimer(long currentTime)
        {
            if (currentTime >= lastEncounterTick + Constant.ENCOUNTER_TICK)
            {
                if (GameState.encounterCountdown > 0)
                {
                    if (GameState.drawEvasion)
                    {
                        // The angle steps by 18 each tick through MathsUtil.WrapValue, and the
                        // sine moves the X offset up to 5 either side of the screen middle; the
                        // cast to short truncates toward zero. The Y offset is not touched here.
                        GameState.evasionAngle      = MathsUtil.WrapValue(GameState.evasionAngle + 18);
                        GameState.bridgeDrawOffsetX = (short) (ProgramState.midScreenX + Math.Sin(GameState.evasionAngle * Constant.DEGREES_TO_RAD) * 5);
                    }

                    GameState.encounterCountdown--;
                }
                else
                {
                    // Ram lines end here; drawEvasion is left as it is and is next changed by Ram,
                    // Evade or the Drengelus zap.
                    GameState.drawRamLines      = false;
                    GameState.bridgeDrawOffsetX = ProgramState.midScreenX;
                    GameState.bridgeDrawOffsetY = ProgramState.midScreenY;
                }

                lastEncounterTick = currentTime;
            }
        }

        /// <summary>
        /// Updates the current entity's clouds every CLOUDS_TICK ms, only when an entity with width
        /// above 0 is present. The stamp advances even when nothing is processed, so a newly
        /// entered entity waits for the next tick.
        /// </summary>
        private void ProcessCloudsTimer(Entity entity, long currentTime)
        {
            if (currentTime >= lastCloudsUpdate + Constant.CLOUDS_TICK)
            {
                if (entity != null && entity.GetWidth() > 0)
                {
                    EntityUtil.ProcessClouds(entity);
                }

                lastCloudsUpdate = currentTime;
            }
        }

        /// <summary>
        /// Leaves the bridge for the deckplate room with the menu choice reset to its default; Dock
        /// reaches this only when the destruct system is off.
        /// </summary>
        private void Leave()
        {
            beeper.BeepAcknowledge();
            GameState.menuChoice = Constant.MENU_DEFAULT;
            GameState.room       = Constant.DECKPLATE_ROOM;
        }
    }
}
