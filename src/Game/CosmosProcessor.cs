/*
 * Runs one frame of the star-map (cosmos) screen. Each frame it takes either panning input, which
 * moves a cursor offset over the map and lets the player flag a hovered system, or ship input,
 * which picks a neighbouring system as the new destination and offers inspect, flag, wormhole and
 * view-toggle actions. Choosing a destination only changes GameState.inSystem; the ship's map
 * position then walks toward that system one unit per movement update. Timers run last, using
 * whichever system is current after input and menu handling, so a jump or wormhole in the same
 * frame is already seen.
 */
using System;

namespace Game
{
    class CosmosProcessor
    {
        /// <summary>
        /// Number of movement updates still to skip before the ship takes its next step; it is only
        /// set above zero when shipComponents[0] is true.
        /// </summary>
        private int moveTicks = 0;

        /// <summary>
        /// Both timestamps start at 0, so the first call to Process passes both timer checks at
        /// once.
        /// </summary>
        private long lastMovementUpdate = 0;
        private long lastWormholeRipUpdate = 0;

        private Beeper beeper;
        private Input input;
        
        private readonly Random random;
        
        public CosmosProcessor(Input input, Beeper beeper)
        {
            this.input = input;
            this.beeper = beeper;

            random = new Random();
        }

        /// <summary>
        /// Called once per frame. Panning and ship control are exclusive, chosen by
        /// GameState.panningView, but the timers run in both modes, so the ship keeps travelling
        /// while the player pans.
        /// </summary>
        public void Process()
        {
            long currentTime = ProgramUtil.GetMillis();

            System currentSystem = PlayerUtil.GetCurrentSystem();

            if (GameState.panningView)
            {
                ProcessPanningMovement();
                ProcessPanningMenu();
            }
            else
            {
                ProcessPlayerMovement(currentSystem);

                // Current system can be updated with the call to ProcessPlayerMovement.
                currentSystem = PlayerUtil.GetCurrentSystem();
                ProcessNotPanningMenu(currentSystem);
            }

            // The menu can have changed the system (wormhole).
            ProcessTimers(PlayerUtil.GetCurrentSystem(), currentTime);
        }

        /// <summary>
        /// Only one axis moves per call because the key checks are an else-if chain, with priority
        /// up, down, left, right. Each held frame moves the offset one unit, clamped to the range
        /// -240 to 240, and the hovered system is refreshed only when the offset actually changes.
        /// </summary>
        private void ProcessPanningMovement()
        {
            if (GameState.perspective == 0 && !ProgramState.typing)
            {
                if (input.upKey || input.wKey)
                {
                    if (GameState.viewPanOffsetZ > -240)
                    {
                        GameState.viewPanOffsetZ--;

                        UpdateHoveringSystem();
                    }
                }
                else if (input.downKey || input.sKey)
                {
                    if (GameState.viewPanOffsetZ < 240)
                    {
                        GameState.viewPanOffsetZ++;

                        UpdateHoveringSystem();
                    }
                }
                else if (input.leftKey || input.aKey)
                {
                    if (GameState.viewPanOffsetX > -240)
                    {
                        GameState.viewPanOffsetX--;

                        UpdateHoveringSystem();
                    }
                }
                else if (input.rightKey || input.dKey)
                {
                    if (GameState.viewPanOffsetX < 240)
                    {
                        GameState.viewPanOffsetX++;

                        UpdateHoveringSystem();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the system at the panned cursor, which is the ship's map position plus the pan
        /// offset. The first matching index wins, and -1 is left when no system is there or every
        /// slot is null. Example: ship at (10, 4) with offset (-2, 0) hovers a system at (8, 4).
        /// </summary>
        private void UpdateHoveringSystem()
        {
            GameState.hoveringSystemIndex = -1;

            for (int i = 0; i < GameState.systemCount; i++)
            {
                System system = GameState.systems[i];

                if (system != null)
                {
                    int systemX = system.x;
                    int systemZ = system.z;

                    // This system is hovering.
                    if (systemX == GameState.cosmosPosX + GameState.viewPanOffsetX && systemZ == GameState.cosmosPosZ + GameState.viewPanOffsetZ)
                    {
                        GameState.hoveringSystemIndex = i;

                        return;
                    }
                }
            }
        }

        private void ProcessPanningMenu()
        {
            if (!ProgramState.typing && !ProgramState.keyLock)
            {
                // FLAG is offered only while something is hovered, which keeps the FLAG case below
                // from indexing systems with -1.
                Sdars.availableActions[Sdars.Actions.FLAG] = GameState.hoveringSystemIndex > -1;
                switch (Sdars.GetAction(Sdars.COSMOS_PANNING_CONTEXT_MENU))
                {
                    case Sdars.Actions.SYSTEM_SEARCH:
                        beeper.BeepAcknowledge();
                        InterfaceUtil.InitialiseSearchForSystem();

                        break;
                    case Sdars.Actions.FLAG:
                        beeper.BeepAcknowledge();
                        SystemUtil.Flag(GameState.systems[GameState.hoveringSystemIndex]);

                        break;
                    // Leaving pan mode clears the hover; the leftover offset is eased back to zero
                    // later by CentreCamera.
                    case Sdars.Actions.STOP_PANNING:
                        Sdars.Reset();
                        GameState.hoveringSystemIndex = -1;
                        GameState.panningView = !GameState.panningView;

                        break;
                }
            }
        }

        /// <summary>
        /// Sets a new destination rather than moving the ship. Because systemAvailable must be
        /// true, the ship has to arrive at its current target before it can choose another. Each
        /// direction needs a neighbour index above -1 that points at a non-null system and at least
        /// one petroop; otherwise it only warns or beeps.
        /// </summary>
        private void ProcessPlayerMovement(System inSystem)
        {
            if (GameState.perspective == 0)
            {
                // Runs every frame in this perspective, even while typing, so any pan offset left
                // from pan mode keeps easing back toward zero.
                CentreCamera();
                
                if (!ProgramState.typing && !ProgramState.keyLock && GameState.systemAvailable)
                {
                    // The argument 1 is passed as is to ActionUtil.CanPerform; when that check
                    // fails, any direction key reports that the action cannot be performed.
                    if (ActionUtil.CanPerform(1))
                    {
                        if (input.upKey || input.wKey)
                        {
                            if (inSystem.n > -1 && GameState.systems[inSystem.n] != null)
                            {
                                if(GameState.petroop > 0)
                                {
                                    beeper.BeepMessage();
                                    GameState.inSystem = inSystem.n;
                                    // Cleared here and set true again by ProcessMovementTimer once
                                    // the ship's position equals the new system's coordinates.
                                    GameState.systemAvailable = false;
                                    ParticleUtil.Reset();
                                    UsePetroop();
                                }
                                else
                                {
                                    ProgramUtil.Warn(ProgramState.language.GetText("petroopEmpty"));
                                    beeper.BeepError();
                                }
                            }
                            else
                            {
                                beeper.BeepError();
                            }
                        }
                        else if (input.downKey || input.sKey)
                        {
                            if (inSystem.s > -1 && GameState.systems[inSystem.s] != null)
                            {
                                if (GameState.petroop > 0)
                                {
                                    beeper.BeepMessage();
                                    GameState.inSystem = inSystem.s;
                                    GameState.systemAvailable = false;
                                    ParticleUtil.Reset();
                                    UsePetroop();
                                }
                                else
                                {
                                    ProgramUtil.Warn(ProgramState.language.GetText("petroopEmpty"));
                                    beeper.BeepError();
                                }
                            }
                            else
                            {
                                beeper.BeepError();
                            }
                        }
                        else if (input.leftKey || input.aKey)
                        {
                            if (inSystem.w > -1 && GameState.systems[inSystem.w] != null)
                            {
                                if (GameState.petroop > 0)
                                {
                                    beeper.BeepMessage();
                                    GameState.inSystem = inSystem.w;
                                    GameState.systemAvailable = false;
                                    ParticleUtil.Reset();
                                    UsePetroop();
                                }
                                else
                                {
                                    ProgramUtil.Warn(ProgramState.language.GetText("petroopEmpty"));
                                    beeper.BeepError();
                                }
                            }
                            else
                            {
                                beeper.BeepError();
                            }
                        }
                        else if (input.rightKey || input.dKey)
                        {
                            if (inSystem.e > -1 && GameState.systems[inSystem.e] != null)
                            {
                                if (GameState.petroop > 0)
                                {
                                    beeper.BeepMessage();
                                    GameState.inSystem = inSystem.e;
                                    GameState.systemAvailable = false;
                                    ParticleUtil.Reset();
                                    UsePetroop();
                                }
                                else
                                {
                                    ProgramUtil.Warn(ProgramState.language.GetText("petroopEmpty"));
                                    beeper.BeepError();
                                }
                            }
                            else
                            {
                                beeper.BeepError();
                            }
                        }
                    }
                    else
                    {
                        // Only a direction key triggers the cannot-perform feedback, so idle
                        // frames stay silent.
                        if (input.upKey || input.wKey || input.downKey || input.sKey || input.leftKey || input.aKey || input.rightKey ||
                            input.dKey)
                        {
                            ActionUtil.FlagCannotPerform(beeper);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each axis is moved about a tenth of the way back to zero, but always by at least one
        /// unit, so it reaches zero without overshooting. Example: 37 becomes 37 - 3 = 34, and 5
        /// gives 0.5, which truncates to 0, is raised to 1, and becomes 4. For negatives the int
        /// cast truncates toward zero, so -37 moves by -3 to -34 and -5 is clamped to -1 to give
        /// -4. The positive and negative checks never both fire for one axis, because a positive
        /// offset never drops below zero.
        /// </summary>
        private void CentreCamera()
        {
            if (GameState.viewPanOffsetX > 0)
            {
                int moveOffsetX = (int)(GameState.viewPanOffsetX / 10.0F);

                if (moveOffsetX < 1)
                {
                    moveOffsetX = 1;
                }

                GameState.viewPanOffsetX -= moveOffsetX;
            }

            if (GameState.viewPanOffsetX < 0)
            {
                int moveOffsetX = (int)(GameState.viewPanOffsetX / 10.0F);

                if (moveOffsetX > -1)
                {
                    moveOffsetX = -1;
                }

                GameState.viewPanOffsetX -= moveOffsetX;
            }

            if (GameState.viewPanOffsetZ > 0)
            {
                int moveOffsetZ = (int)(GameState.viewPanOffsetZ / 10.0F);

                if (moveOffsetZ < 1)
                {
                    moveOffsetZ = 1;
                }

                GameState.viewPanOffsetZ -= moveOffsetZ;
            }

            if (GameState.viewPanOffsetZ < 0)
            {
                int moveOffsetZ = (int)(GameState.viewPanOffsetZ / 10.0F);

                if (moveOffsetZ > -1)
                {
                    moveOffsetZ = -1;
                }

                GameState.viewPanOffsetZ -= moveOffsetZ;
            }
        }

        private void ProcessNotPanningMenu(System system)
        {
            if (GameState.perspective == 0 && !ProgramState.typing && !ProgramState.keyLock)
            {
                // The wormhole generator is offered only in a system whose type is 3 and only when
                // the Wormhole addon is installed.
                Sdars.availableActions[Sdars.Actions.OPERATE_WORMHOLE_GENERATOR] = system.type == 3 && AttributeUtil.Contains(GameState.addons, (byte) Addon.Wormhole);
                // Inspect and flag need the ship to have arrived, which is what systemAvailable
                // records.
                Sdars.availableActions[Sdars.Actions.INSPECT] = GameState.systemAvailable;
                Sdars.availableActions[Sdars.Actions.FLAG] = GameState.systemAvailable;
                switch (Sdars.GetAction(Sdars.COSMOS_NOT_PANNING_CONTEXT_MENU))
                {
                    // Scan and observe are accepted here but do nothing on this screen.
                    case Sdars.Actions.SCAN:
                    case Sdars.Actions.OBSERVE:
                        break;
                    case Sdars.Actions.INSPECT:
                        beeper.BeepAcknowledge();
                        ZoomIn(system);
                        
                        break;
                    case Sdars.Actions.FLAG:
                        beeper.BeepAcknowledge();
                        SystemUtil.Flag(system);
                        
                        break;
                    case Sdars.Actions.OPERATE_WORMHOLE_GENERATOR:
                        CosmosUtil.UseWormhole(beeper);
                        
                        break;
                    // Entering pan mode starts the offset at zero, and refreshing the hover right
                    // away selects a system at the ship's position.
                    case Sdars.Actions.TOGGLE_VIEW:
                        Sdars.Reset();
                        GameState.viewPanOffsetX = GameState.viewPanOffsetZ = 0;
                        GameState.panningView = !GameState.panningView;
                        UpdateHoveringSystem();
                        
                        break;
                }
            }
        }

        /// <summary>
        /// Prepares the system view. It clears the previous detail and the entity selection, then
        /// places the view at a random multiple of 45 degrees on a circle of radius 64 with a small
        /// random drift. The first time a system is inspected it also sends any welcome
        /// transmission and counts the visit.
        /// </summary>
        private void ZoomIn(System system)
        {
            SpaceDrawUtil.ClearDetailBuffer();

            GameState.targetEntity = -1;
            GameState.inEntity = -1;
            GameUtil.Transition(100, GameState.perspective);
            GameState.centreScale = 1;
            GameState.wormholeTargetSystem = -1;

            // Example: angle 90 gives x = (int)(64 * 1) = 64 and z = (int) of a value just above
            // zero, which is 0. Angle 45 gives (int)45.25 = 45 on both axes.
            int angle = random.Next(8) * 45;
            GameState.systemRealX = GameState.systemPosX = (int)(64 * Math.Sin(angle * Constant.DEGS_TO_RADS));
            GameState.systemRealZ = GameState.systemPosZ = (int)(64 * Math.Cos(angle * Constant.DEGS_TO_RADS));

            // Random.Next(-10, 10) excludes the upper bound, so each velocity is between -0.5 and
            // 0.45 in steps of 0.05.
            GameState.systemVelocityX = random.Next(-10, 10) * 0.05F;
            GameState.systemVelocityZ = random.Next(-10, 10) * 0.05F;

            if (!system.visited)
            {
                // The welcome checks compare GameState.inSystem rather than the system argument.
                if (GameState.inSystem == GameState.lintorianSystem)
                {
                    TransmissionUtil.Send(12, GameState.inSystem, ProgramState.language.GetText("lintorianWelcome"));
                }

                if (GameState.inSystem == GameState.beeboopSystem)
                {
                    TransmissionUtil.Send(5, GameState.inSystem, ProgramState.language.GetText(GameState.doggos ? "beeboopWelcomeDoggo" : "beeboopWelcomeCatto"));
                }

                if (GameState.inSystem == GameState.grogSystem)
                {
                    TransmissionUtil.Send(24, GameState.inSystem, ProgramState.language.GetText("grogWelcome"));
                }

                GameState.visitedSystems++;

                // The headline is set only when the count equals exactly 64, so it is set once, on
                // the sixty-fourth distinct system.
                if (GameState.visitedSystems == 64)
                {
                    GameState.headline = ProgramState.language.GetText("eventGrogReveal");
                }
            }

            // Marked after the checks, so inspecting the same system again neither resends the
            // welcomes nor raises the count.
            system.visited = true;
        }

        private void ProcessTimers(System system, long currentTime)
        {
            ProcessMovementTimer(system, currentTime);
            ProcessWormholeRipTimer(currentTime);
        }

        /// <summary>
        /// At most once per interval, which is 10 with the ZoomDrive addon and 100 otherwise, the
        /// ship steps one unit along the axis with the larger remaining distance; ties go to Z.
        /// Example: from (0, 0) to (3, 1) the steps are +X, +X, then a 1:1 tie moves +Z, then +X.
        /// shipDirection records the heading: 1 for +X, 3 for -X, 2 for +Z and 0 for -Z.
        /// </summary>
        private void ProcessMovementTimer(System system, long currentTime)
        {
            if (currentTime >= lastMovementUpdate + (AttributeUtil.Contains(GameState.addons, (byte) Addon.ZoomDrive) ? 10 : 100))
            {
                // With no systems the ship cannot have arrived anywhere, so systemAvailable is
                // forced false.
                if (GameState.systems.Length > 0)
                {
                    if (moveTicks <= 0)
                    {
                        int distanceX = Math.Abs(GameState.cosmosPosX - system.x);
                        int distanceZ = Math.Abs(GameState.cosmosPosZ - system.z);

                        if (distanceX > distanceZ)
                        {
                            if (GameState.cosmosPosX < system.x)
                            {
                                GameState.cosmosPosX++;
                                GameState.shipDirection = 1;

                            }
                            else if (GameState.cosmosPosX > system.x)
                            {
                                GameState.cosmosPosX--;
                                GameState.shipDirection = 3;
                            }
                        }
                        else
                        {
                            if (GameState.cosmosPosZ < system.z)
                            {
                                GameState.cosmosPosZ++;
                                GameState.shipDirection = 2;
                            }
                            else if (GameState.cosmosPosZ > system.z)
                            {
                                GameState.cosmosPosZ--;
                                GameState.shipDirection = 0;
                            }
                        }

                        // With this component set, the next three updates are skipped, so each
                        // step takes four intervals instead of one.
                        if (GameState.shipComponents[0])
                        {
                            moveTicks = 3;
                        }
                    }
                    else
                    {
                        moveTicks--;
                    }

                    // Recomputed on every update, including the skipped ones, so arrival is seen
                    // as soon as the coordinates match.
                    GameState.systemAvailable = GameState.cosmosPosX == system.x && GameState.cosmosPosZ == system.z;
                }
                else
                {
                    GameState.systemAvailable = false;
                }

                // Set to the current time rather than advanced by the interval, so a late frame
                // does not cause a burst of catch-up steps.
                lastMovementUpdate = currentTime;
            }
        }

        /// <summary>
        /// Every 10 time units the rip counter falls by one. On the update after it reaches zero,
        /// and on each update after that, the system that was wormholed from is cleared.
        /// </summary>
        private void ProcessWormholeRipTimer(long currentTime)
        {
            if (currentTime >= lastWormholeRipUpdate + 10)
            {
                if (GameState.wormholeRipTicks > 0)
                {
                    GameState.wormholeRipTicks--;
                }
                else
                {
                    GameState.wormholedFromSystem = -1;
                }
                
                lastWormholeRipUpdate = currentTime;
            }
        }

        /// <summary>
        /// Callers check that petroop is above zero first, so the count never goes below zero here.
        /// Going from 2 to 1 gives the low warning, and from 1 to 0 gives the empty warning.
        /// </summary>
        private void UsePetroop()
        {
            // Use petroop.
            GameState.petroop--;

            if (GameState.petroop == 1)
            {
                ProgramUtil.Warn(ProgramState.language.GetText("lowPetroop"));
            }

            if (GameState.petroop == 0)
            {
                ProgramUtil.Warn(ProgramState.language.GetText("noPetroop"));
            }
        }
    }
}
