/*
 * Drives one frame of gameplay. Process reads the shared input flags, handles the quit, escape and
 * function keys, runs the story, event, view, transmission and captain's-log processors, and
 * finishes any text being typed into a sign, system search or ship search. It then runs a set of
 * timers from one millisecond reading. Among them is the tile simulation: every active tile is
 * looked up, passed to ProcessTile by its air tile id, and may consume, move or place tiles
 * through PickResource and FloodFillUtil. Most results pass between these methods through
 * GameState fields such as pickedResource, pickedFromX and lastFilledX rather than through return
 * values.
 */
using System;
using System.Linq;

namespace Game
{
	class GameProcessor
	{
		/// <summary>
		/// Shared source for every random roll in this class: spawn position, tile chances,
		/// directions, sample offsets and loot rolls.
		/// </summary>
		global::System.Random random = new global::System.Random();

		/// <summary>
		/// Each last*Update field holds the currentTime at which its timer last fired. They start
		/// at 0, so each timer fires the first time currentTime reaches its interval.
		/// </summary>
		long lastTransitionUpdate;
		long lastCosmosUpdate;
		long lastLerpUpdate;
		long lastSmoothedShipUpdate;
		long lastShootingStarUpdate;
		long lastShipsUpdate;
		long lastBountiesUpdate;
		long lastAnimationUpdate;

		Beeper beeper;
		Input input;
		OverviewProcessor overviewProcessor;
		InteriorProcessor interiorProcessor;
		TransmissionsProcessor transmissionsProcessor;
		CaptainsLogProcessor captainsLogProcessor;
		StoryProcessor storyProcessor;
		EventsProcessor eventsProcessor;

		/// <summary>
		/// Builds the sub-processors that share the same Input and Beeper, picks a starting
		/// position for the shooting star and re-arms autosave.
		/// </summary>
		public GameProcessor(Input input, Beeper beeper) {
			this.input = input;
			this.beeper = beeper;

			// Sdars is given the input through a static field rather than a constructor argument.
			Sdars.input = input;

			overviewProcessor = new OverviewProcessor(input, beeper);
			interiorProcessor = new InteriorProcessor(input, beeper);
			transmissionsProcessor = new TransmissionsProcessor(input);
			captainsLogProcessor = new CaptainsLogProcessor(input);
			storyProcessor = new StoryProcessor();

			eventsProcessor = new EventsProcessor(beeper);

			// random.Next(768) returns 0 to 767, so the star starts somewhere from -256 to 511.
			GameState.shootingStarX = -256 + random.Next(768);

			ProgramUtil.ResetAutosave();
		}

		/// <summary>
		/// The order matters. ProcessGeneral runs first, so when Q or Escape clears placingSign or
		/// a searching flag, the text-entry handlers further down already see it cleared and cannot
		/// commit the same frame's Enter. Timers run last, after all input for the frame has been
		/// applied.
		/// </summary>
		public void Process() {
			ProcessGeneral();

			ProcessPerspective();

			transmissionsProcessor.Process();
			captainsLogProcessor.Process();

			ProcessSignPlacing();
			ProcessSearchingForSystem();
			ProcessSearchingForShip();

			ProcessTimers();
		}

		/// <summary>
		/// Sdars.Reset runs only on the frame where the perspective differs from the one seen last
		/// frame, and then the new value is stored so it runs once per change.
		/// </summary>
		void ProcessPerspective() {
			if (GameState.perspective != GameState.lastPerspective) {
				Sdars.Reset();
				GameState.lastPerspective = GameState.perspective;
			}

			// In perspective 1 the interior is processed while the overview keeps running in the
			// background. Every other value gets the plain overview processing.
			switch (GameState.perspective) {
				case 1:
					overviewProcessor.ProcessInBackground();
					interiorProcessor.Process();
					break;
				default:
					overviewProcessor.Process();
					break;
			}
		}

		/// <summary>
		/// Key handling is skipped while ProgramState.keyLock is set. The story and event
		/// processors and the function keys still run every frame.
		/// </summary>
		void ProcessGeneral() {
			if(!ProgramState.keyLock) {
				// Q closes any open text entry and overlay, marks the last Sdars action as quit,
				// resets particles, and then saves with transition mode 4.
				if (input.qKey) {
					ProgramState.typedString = "";
					ProgramState.typing = false;
					
					GameState.placingSign = false;
					GameState.captainsLogOpen = false;
					GameState.searchingForSystem = false;
					GameState.searchingForShip = false;

					Sdars.lastAction = Sdars.ACTION_QUIT;
					ParticleUtil.Reset();

					Save(4);
				}
				// Escape only cancels text entry and overlays. If none of the four flags is set it
				// does nothing, so the typed text is kept.
				if (input.escapeKey) {
					if (GameState.placingSign || GameState.captainsLogOpen || GameState.searchingForSystem || GameState.searchingForShip) {
						ProgramState.typedString = "";
						ProgramState.typing = false;

						GameState.placingSign = false;
						GameState.captainsLogOpen = false;
						GameState.searchingForSystem = false;
						GameState.searchingForShip = false;    
					}
				}
			}

			storyProcessor.Process();
			eventsProcessor.Process();

			ProcessFunctionKeys();
		}

		/// <summary>
		/// Each F key toggles one program setting. These are not gated by keyLock, so they work
		/// while typing.
		/// </summary>
		void ProcessFunctionKeys() {
			if(input.f1Key) {
				ProgramState.showDebug = !ProgramState.showDebug;
			}

			if(input.f3Key) {
				ProgramState.showUi = !ProgramState.showUi;
			}

			// renderMode3d cycles 0, 1, 2 and back to 0.
			if(input.f4Key) {
				ProgramState.renderMode3d++;
				if(ProgramState.renderMode3d > 2) {
					ProgramState.renderMode3d = 0;
				}
			}

			if(input.f5Key) {
				Save(5);
			}

			if(input.f6Key) {
				ProgramState.fogOn3d = !ProgramState.fogOn3d;
			}

			if(input.f7Key) {
				ProgramState.simple3dEntities = !ProgramState.simple3dEntities;
			}

			if(input.f8Key) {
				ProgramState.fullScreen = !ProgramState.fullScreen;
			}
		}

		/// <summary>
		/// Shared by the Q quit path (mode 4) and the F5 save (mode 5). Before the background save
		/// starts it switches to mode 1 with menuMode 0 and clears the highlighted cosmos. The
		/// requested mode is stored in transitionToMode for later use.
		/// </summary>
		void Save(byte transitionToMode) {
			ProgramState.mode = 1;
			ProgramState.menuMode = 0;
			
			GameState.highlightedCosmos = 0;

			ProgramState.savingTick = (short)(ProgramState.isWindows ? 15 : 40); // android needs long to load images

			ProgramUtil.Message(null);

			// A fresh thread is created for each save and stored in WriteUtil.saveThread. That
			// field is overwritten, so only the latest save thread is referenced there.
			WriteUtil.saveThread = WriteUtil.GetNewSaveThread();
			WriteUtil.saveThread.Start();

			ProgramState.transitionToMode = transitionToMode;
		}

		/// <summary>
		/// Finishes sign entry on Enter. The text is capped at 63 characters each frame. On Enter,
		/// text that is non-empty after trimming becomes a sign at the system, entity and x/z
		/// stored in GameState. In every case the entry is then closed and the text cleared.
		/// </summary>
		void ProcessSignPlacing() {
			if (GameState.placingSign) {
				// A string of 64 or more characters is cut back to its first 63.
				if (ProgramState.typedString.Length >= 64) {
					ProgramState.typedString = ProgramState.typedString.Substring(0, 63);
				}

				if (!ProgramState.keyLock) {
					if(input.enterKey) {
						// Whitespace-only input places nothing but still closes the entry below.
						if (ProgramState.typedString.Trim().Length > 0) {
							CosmosUtil.AddSign(ProgramState.typedString.Trim(), GameState.placeSignInSystem, GameState.placeSignOnEntity, GameState.placeSignAtX, GameState.placeSignAtZ);
						}

						ProgramState.typedString = "";
						ProgramState.typing = false;

						GameState.placingSign = false;
					}
				}
			}
		}

		/// <summary>
		/// Moves the view to a system by name. It makes an exact case-insensitive pass first and,
		/// only if that fails, a substring pass. The first match in array order wins in each pass.
		/// </summary>
		void ProcessSearchingForSystem() {
			if (GameState.searchingForSystem) {
				if (ProgramState.typedString.Length >= 64) {
					ProgramState.typedString = ProgramState.typedString.Substring(0, 63);
				}

				if (!ProgramState.keyLock) {
					if (input.enterKey) {
						if (ProgramState.typedString.Trim().Length > 0) {
							bool foundExact = false;

							// index counts every slot, null ones included, so it stays equal to
							// the system's position in GameState.systems.
							int index = 0;

							foreach (System system in GameState.systems) {
								if (system != null && system.name.ToLower().Equals(ProgramState.typedString.Trim().ToLower())) {
									// The pan offset is the system's position relative to the
									// current cosmos position. For example, a system at x 120 with
									// cosmosPosX 100 gives viewPanOffsetX 20.
									int deltaX = system.x - GameState.cosmosPosX;
									int deltaZ = system.z - GameState.cosmosPosZ;
									
									GameState.viewPanOffsetX = deltaX;
									GameState.viewPanOffsetZ = deltaZ;	

									GameState.hoveringSystemIndex = GameState.energyFunnelAimSystem = index;	
									foundExact = true;
									break;
								}
								index++;
							}

							// The substring pass means typing part of a name still jumps to the
							// first system whose name contains it. If neither pass matches, the
							// view is left unchanged.
							if (!foundExact) {
								index = 0;

								foreach (System system in GameState.systems) {
									if (system != null && system.name.ToLower().Contains(ProgramState.typedString.Trim().ToLower())) {
										int deltaX = system.x - GameState.cosmosPosX;
										int deltaZ = system.z - GameState.cosmosPosZ;
										
										GameState.viewPanOffsetX = deltaX;
										GameState.viewPanOffsetZ = deltaZ;
										
										GameState.hoveringSystemIndex = GameState.energyFunnelAimSystem = index;
										break;
									}
									index++;
								}
							}
						}

						// The search box closes whether or not anything matched.
						ProgramState.typedString = "";
						ProgramState.typing = false;
						
						GameState.searchingForSystem = false;
					}
				}
			}
		}


		/// <summary>
		/// Selects a ship in GameState.transientSystemShips by name, using the same
		/// exact-then-substring search as the system search. index tracks the array slot, so
		/// selectedShip is the ship's position there.
		/// </summary>
		void ProcessSearchingForShip() {
			if (GameState.searchingForShip) {
				if (ProgramState.typedString.Length >= 64) {
					ProgramState.typedString = ProgramState.typedString.Substring(0, 63);
				}

				if (!ProgramState.keyLock) {
					if (input.enterKey) {
						if (ProgramState.typedString.Trim().Length > 0) {
							bool foundExact = false;

							int index = 0;

							foreach (Ship ship in GameState.transientSystemShips) {
								if (ship != null && ship.name.ToLower().Equals(ProgramState.typedString.Trim().ToLower())) {
									// A match sets transmissionStaticUpdate to STATIC_LENGTH
									// milliseconds from now and resets selectedOrder to 0 along
									// with the new selection.
									GameState.transmissionStaticUpdate = ProgramUtil.GetMillis() + Constant.STATIC_LENGTH;

									GameState.selectedOrder = 0;
									GameState.selectedShip = index;
									foundExact = true;
									break;
								}
								index++;
							}

							if (!foundExact) {
								index = 0;

								foreach (Ship ship in GameState.transientSystemShips) {
									if (ship != null && ship.name.ToLower().Contains(ProgramState.typedString.Trim().ToLower())) {
										GameState.transmissionStaticUpdate = ProgramUtil.GetMillis() + Constant.STATIC_LENGTH;

										GameState.selectedOrder = 0;
										GameState.selectedShip = index;
										break;
									}
									index++;
								}
							}
						}

						ProgramState.typedString = "";
						ProgramState.typing = false;

						GameState.searchingForShip = false;
					}
				}
			}
		}

		/// <summary>
		/// Every timer below uses the pattern currentTime &gt;= last + interval and then sets last
		/// = currentTime. So each fires at most once per frame, however long the frame was. A 100
		/// ms frame gives one 2 ms lerp step, not fifty.
		/// </summary>
		void ProcessTimers() {
			long currentTime = ProgramUtil.GetMillis(); // only want one get millis call per frame or we can skip things that fire at specific time

			ProcessAutosave(currentTime);
			ProcessTransmissions();
			ProcessTransitions(currentTime);
			ProcessCosmos(currentTime);
			ProcessDestructionTimer(currentTime);
			ProcessShootingStarTimer(currentTime);
			ProcessShipsTimer(currentTime);
			ProcessBountiesTimer(currentTime);
			ProcessAnimationTimer(currentTime);
		}

		/// <summary>
		/// Autosave is active only when autosaveInterval is at least 10000 ms. A smaller interval
		/// never triggers it. Unlike Save it leaves the mode and menu alone, and then calls
		/// ProgramUtil.ResetAutosave, the same call the constructor makes at startup.
		/// </summary>
		void ProcessAutosave(long currentTime) {
			if(ProgramState.autosaveInterval >= 10000 && currentTime >= ProgramState.lastAutosaveUpdate + ProgramState.autosaveInterval) {
            	ProgramState.savingTick = (short)(ProgramState.isWindows ? 15 : 40); // android save needs to be longer to load things

            	WriteUtil.saveThread = WriteUtil.GetNewSaveThread();
            	WriteUtil.saveThread.Start();

            	ProgramUtil.ResetAutosave();
			}
		}

		/// <summary>
		/// An unseen current transmission makes flashTransmission follow ProgramState.flash, so it
		/// blinks. With no transmission, or one already seen, it stays true.
		/// </summary>
		void ProcessTransmissions() {
			Transmission transmission = TransmissionUtil.GetCurrent();

			if(transmission != null && !transmission.seen) {
				GameState.flashTransmission = ProgramState.flash;
			} else {
				GameState.flashTransmission = true;
			}
		}

		/// <summary>
		/// Runs the door animation in steps of 10 ms. Stage 1 grows transitionDoor by one per step
		/// until it reaches midScreenY, stage 2 shrinks it back to 0, and stage 0 does nothing.
		/// </summary>
		void ProcessTransitions(long currentTime) {
			if(currentTime >= lastTransitionUpdate + 10) {
				switch(ProgramState.transitionStage) {
					case 1:
						ProgramState.transitionDoor++;

						// The zoom, perspective and room are swapped only at the moment the door
						// is fully closed. For example, with midScreenY 300 that happens after 300
						// steps, and opening takes about 300 more.
						if(ProgramState.transitionDoor >= ProgramState.midScreenY) {
							ProgramState.transitionStage = 2;

							GameUtil.SetZoom(GameState.seekingZoom);
							GameState.perspective = GameState.seekingPerspective;
							GameUtil.SetRoom(GameState.seekingRoom);
						}
						break;
					// Once the door is open, transitionDoor is forced back to exactly 0 and the
					// stage returns to 0.
					case 2:
						ProgramState.transitionDoor--;

						if(ProgramState.transitionDoor <= 0) {
							ProgramState.transitionStage = 0;
							ProgramState.transitionDoor = 0;
						}
						break;
				}

				lastTransitionUpdate = currentTime;
			}
		}

		/// <summary>
		/// Runs three timers: the cosmos and active-tile simulation, easing of the galaxy angle,
		/// and turning of the smoothed ship angle.
		/// </summary>
		void ProcessCosmos(long currentTime) {
			if(currentTime >= lastCosmosUpdate + 50) { // ~20 calls per second
				// When cosmosTick is 0, the tiles and cosmos are processed and the tick is set to
				// 20. The decrement then leaves 19, so after 19 more steps it is back at 0. The
				// work runs on every 20th 50 ms step, about once a second.
				if(GameState.cosmosTick  == 0) {
					ProcessActiveTiles();
					CosmosUtil.Process();
					GameState.cosmosTick = 20;
				}
				GameState.cosmosTick--;

				lastCosmosUpdate = currentTime;
			}

			if(currentTime >= lastLerpUpdate + 2) { // 500 calls per second
				// The eased angle only falls gradually, by 0.002 per step, and any overshoot below
				// galaxyAngle is snapped back in the same step. An increase in galaxyAngle is
				// copied at once. For example, going from 1.01 to 1.0 takes 5 steps.
				if(GameState.lerpedGalaxyAngle > GameState.galaxyAngle) {
					GameState.lerpedGalaxyAngle += -0.002f;
				}

				if(GameState.lerpedGalaxyAngle < GameState.galaxyAngle) {
					GameState.lerpedGalaxyAngle = GameState.galaxyAngle;
				}

				lastLerpUpdate = currentTime;
			}

			if(currentTime >= lastSmoothedShipUpdate + 20) { // 50 calls per second
				// At HALF_MILE zoom the angle is left alone. Otherwise the target is shipDirection
				// times 30 at zoom 100, or times 90 at any other zoom.
				if(GameState.zoom != Constant.HALF_MILE) {
					int to;
					if(GameState.zoom == 100) {
						to = GameState.shipDirection * 30;
					} else {
						to = GameState.shipDirection * 90;
					}

					// These two adjustments keep the smoothed angle within 180 of the target so it
					// turns the short way. For example, smoothed 350 with target 0 becomes -10 and
					// then steps up by 1 toward 0.
					if(GameState.smoothedShipAngle > to + 180) {
						GameState.smoothedShipAngle -= 360;
					}

					if(to > GameState.smoothedShipAngle + 180) {
						GameState.smoothedShipAngle += 360;
					}

					if(GameState.smoothedShipAngle < to) {
						GameState.smoothedShipAngle++;
					} else if(GameState.smoothedShipAngle > to) {
						GameState.smoothedShipAngle--;
					}
				}

				lastSmoothedShipUpdate = currentTime;
			}
		}

		/// <summary>
		/// Runs one simulation pass over entries 0 to lastActiveTile - 1 of GameState.activeTiles.
		/// An entry with SystemIndex -1 is skipped. An entry is cleared when its entity index is
		/// past the end, its entity is null, or its air tile is no longer active per
		/// ActiveTileUtil.AirTileTypeIsActive.
		/// </summary>
		void ProcessActiveTiles() {
			int lastActiveTileSystemIndex = -1;
			int lastActiveTileEntityIndex = -1;
			
			GameState.floodFillResets = 0;

			for (int i = 0; i < GameState.lastActiveTile; i++) {
				// Before each tile the flood-cancel flag is cleared, and the cancel position is
				// seeded from the pickedFromX/Z left by the previous tile's pick.
				GameState.cancelFlood = false;
				GameState.cancelFloodOnX = GameState.pickedFromX;
				GameState.cancelFloodOnZ = GameState.pickedFromZ;

				ActiveTile activeTile = GameState.activeTiles[i];

				if (activeTile.SystemIndex != -1) { // got something to do
					System system = GameState.systems[activeTile.SystemIndex];

					if (activeTile.EntityIndex >= system.entities.Length) {
						ActiveTileUtil.ClearActiveTile(i);
					} else {
						Entity entity = system.entities[activeTile.EntityIndex];

						if (entity == null) {
							ActiveTileUtil.ClearActiveTile(i);
						} else {
							// Flood-fill state is reset only when the system or entity differs
							// from the previous entry, so consecutive tiles on the same entity
							// share it.
							if (activeTile.SystemIndex != lastActiveTileSystemIndex || activeTile.EntityIndex != lastActiveTileEntityIndex) {
								FloodFillUtil.Reset();
							}

							byte groundTile = entity.GetGround(activeTile.X, activeTile.Z);
							byte airTile = entity.GetAir(activeTile.X, activeTile.Z);

							if (ActiveTileUtil.AirTileTypeIsActive(airTile)) {
								// systemLit is false for system types 1, 7 and 3. The entity's
								// clear tile is passed as the value that vacated or consumed cells
								// are set to.
								ProcessTile(system, entity, groundTile, airTile, activeTile.X, activeTile.Z, entity.GetClearTile(), system.type != 1 && system.type != 7 && system.type != 3, i);
							} else {
								ActiveTileUtil.ClearActiveTile(i);
							}
						}
					}

					lastActiveTileSystemIndex = activeTile.SystemIndex;
					lastActiveTileEntityIndex = activeTile.EntityIndex;
				}
			}

			// activeTileTick cycles 0 to 9. It advances after the loop, so every tile in one pass
			// sees the same value. Tests of tick % 3 == 0 hold on ticks 0, 3, 6 and 9, which is
			// four passes in ten.
			GameState.activeTileTick++;

			if (GameState.activeTileTick > 9) {
				GameState.activeTileTick = 0;
			}

			// The cancel settings are reset to -1 after the pass so nothing outside it sees a
			// stale position.
			GameState.cancelFlood = false;
			GameState.cancelFloodOnX = -1;
			GameState.cancelFloodOnZ = -1;
		}

		/// <summary>
		/// Applies one step of an active air tile's behaviour at x, z. Most cases pick a source
		/// with PickResource, check or consume connected 97 and 127 through
		/// TileUtil.UseConnectedResource, and ask FloodFillUtil.FindLocationToPlace for a
		/// destination. They then write tiles and adjust entity ratings.
		/// </summary>
		void ProcessTile(System system, Entity entity, byte groundTile, byte airTile, int x, int z, byte empty, bool systemLit, int activeTileIndex) {
			// lastFilledX/Z are reset to -1 so the checks after FindLocationToPlace can tell that
			// no location was recorded.
			GameState.lastFilledX = -1;
			GameState.lastFilledZ = -1;

			// If any access in a case throws IndexOutOfRangeException, the rest of that tile's
			// step is skipped and a warning naming the air tile is logged. Writes made before the
			// throw stay in place.
			try {
				switch (airTile) {
					// When tile 17 or 140 is next to it, in air or ground, the tile turns into
					// 103, rating 1 drops by 25 and a headline is set. Otherwise it may place 97
					// at a flood-filled spot.
					case 121:
						if (TileUtil.IsAdjacentToAir(entity, x, z, 17) || TileUtil.IsAdjacentToAir(entity, x, z, 140) ||
						    TileUtil.IsAdjacentToGround(entity, x, z, 17) || TileUtil.IsAdjacentToGround(entity, x, z, 140)) {
							entity.SetAirRaw(x, z, 103);

							EntityUtil.ModifyRating(entity, 1, -25);

							GameState.headline = ProgramState.language.GetText("eventPollution") + entity.name;
						} else {
							bool makesLifeForms = false;

							// It produces when next to any of the listed tiles, and otherwise only
							// on the ticks where activeTileTick % 3 is 0.
							if(TileUtil.IsAdjacentToGround(entity, x, z, 101) || TileUtil.IsAdjacentToGround(entity, x, z, 100) || TileUtil.IsAdjacentToAir(entity, x, z, 94) || 
							   TileUtil.IsAdjacentToAir(entity, x, z, 122) || GameState.activeTileTick % 3 == 0) {
								makesLifeForms = true;
							}

							if(makesLifeForms) {
								FloodFillUtil.FindLocationToPlace(entity, x, z, 192);

								if (GameState.lastFilledX > -1 && GameState.lastFilledZ > -1) {
									entity.SetAirRaw(GameState.lastFilledX, GameState.lastFilledZ, 97);
								}
							}
						}
						break;
					// Produces 127 at a flood-filled spot only in a lit system. Next to ground 101
					// or air 17 it does so only on ticks where activeTileTick % 3 is 0.
					case 110:
						bool makesPower = true;

						if(TileUtil.IsAdjacentToGround(entity, x, z, 101) || TileUtil.IsAdjacentToAir(entity, x, z, 17)) {
							if(GameState.activeTileTick % 3 != 0) {
								makesPower = false;
							}
						}

						if(systemLit && makesPower) {
							FloodFillUtil.FindLocationToPlace(entity, x, z, 196);

							if (GameState.lastFilledX > -1 && GameState.lastFilledZ > -1) {
								entity.SetAirRaw(GameState.lastFilledX, GameState.lastFilledZ, 127);
							}
						}
						break;
					// Produces 127 only when ground or air 20, ground 234 or its own ground 20 is
					// adjacent.
					case 157:
						if(TileUtil.IsAdjacentToGround(entity, x, z, 20) || TileUtil.IsAdjacentToAir(entity, x, z, 20) || TileUtil.IsAdjacentToGround(entity, x, z, 234) || groundTile == 20) {
							FloodFillUtil.FindLocationToPlace(entity, x, z, 196);

							if (GameState.lastFilledX > -1 && GameState.lastFilledZ > -1) {
								entity.SetAirRaw(GameState.lastFilledX, GameState.lastFilledZ, 127);
							}
						}
						break;
					// Proceeds when a 1 or 32 was found next to it, or when 102 is adjacent. The
					// picked cell is cleared and 127 is placed at a flood-filled spot.
					case 111:
						PickResource(entity, groundTile, airTile, x, z);

						if (GameState.pickedResource > -1 || TileUtil.IsAdjacentToGround(entity, x, z, 102) || TileUtil.IsAdjacentToAir(entity, x, z, 102)) {
							if(!TileUtil.IsPassable((byte)GameState.pickedResource)) {
								entity.SetAirRaw(GameState.pickedFromX, GameState.pickedFromZ, empty);
								
								FloodFillUtil.FindLocationToPlace(entity, x, z, 196);
								
								if (GameState.lastFilledX > -1 && GameState.lastFilledZ > -1) {
									entity.SetAirRaw(GameState.lastFilledX, GameState.lastFilledZ, 127);
								}
							}
						}
						break;
					// Needs a non-passable resource from PickResource. The 127 connection is
					// checked only if the 97 check returned true, because of && short-circuiting.
					case 105:
					case 106:
						PickResource(entity, groundTile, airTile, x, z);

						if(GameState.pickedResource > 0 && !TileUtil.IsPassable((byte)GameState.pickedResource) && TileUtil.UseConnectedResource(entity, x, z, 97, empty) &&
							TileUtil.UseConnectedResource(entity, x, z, 127, empty)) {
							GameState.suppliedMineFlag = true;

							FloodFillUtil.FindLocationToPlace(entity, x, z, 109);

							if (GameState.lastFilledX > -1 && GameState.lastFilledZ > -1) {
								EntityUtil.ModifyRating(entity, 2, 1);

								entity.SetAirRaw(GameState.lastFilledX, GameState.lastFilledZ, (byte)GameState.pickedResource);

								// The sky layer is marked only where it is still 0, so an existing
								// sky tile is not overwritten.
								if(entity.GetSkyRaw(x, z) == 0) {
									entity.SetSkyRaw(x, z, 201);
								}
								
								// A pickedTileResult of -1 means the source cell stays as it was.
								// Otherwise the source is replaced, for example by the clear tile
								// when 106 drew from 204 or 233.
								if (GameState.pickedTileResult > -1) {
									entity.SetAirRaw(GameState.pickedFromX, GameState.pickedFromZ, (byte)GameState.pickedTileResult);
								}
							}
						}
						break;
					// Same flow as the 105 and 106 cases, but it also clears up to two consumed
					// source cells and calls GeneratePollution.
					case 107: 
						// The second source is reset first, so a value above -1 after PickResource
						// means TileIsNearby found a partner tile for this pick.
						GameState.pickedFromX2 = GameState.pickedFromZ2 = -1;
						PickResource(entity, groundTile, airTile, x, z);
						
						if(GameState.pickedResource > 0 && !TileUtil.IsPassable((byte)GameState.pickedResource) && TileUtil.UseConnectedResource(entity, x, z, 97, empty) && 
							TileUtil.UseConnectedResource(entity, x, z, 127, empty)) {
							GameState.suppliedRefineryFlag = true;
							
							FloodFillUtil.FindLocationToPlace(entity, x, z, 109);
							
							if (GameState.lastFilledX > -1 && GameState.lastFilledZ > -1) {
								EntityUtil.ModifyRating(entity, 2, 2);
								
								entity.SetAirRaw(GameState.lastFilledX, GameState.lastFilledZ, (byte)GameState.pickedResource);

								if (entity.GetSkyRaw(x, z) == 0) {
									entity.SetSkyRaw(x, z, 203);
								}

								if (GameState.pickedTileResult > -1) {
									entity.SetAirRaw(GameState.pickedFromX, GameState.pickedFromZ, empty);

									if(GameState.pickedFromX2 > -1 && GameState.pickedFromZ2 > -1) {
										entity.SetAirRaw(GameState.pickedFromX2, GameState.pickedFromZ2, empty);
									}
								}

								GeneratePollution(entity, x, z);
							}
						}
						break;
					// Same as the 107 case without the supplied flag and without
					// GeneratePollution. PickResource can set pickedTileResult 255 while
					// pickedResource stays -1, and this case then does nothing.
					case 108:
						GameState.pickedFromX2 = GameState.pickedFromZ2 = -1;
						PickResource(entity, groundTile, airTile, x, z);
						
						if(GameState.pickedResource > 0 && !TileUtil.IsPassable((byte)GameState.pickedResource) && TileUtil.UseConnectedResource(entity, x, z, 97, empty) && 
							TileUtil.UseConnectedResource(entity, x, z, 127, empty)) {
							FloodFillUtil.FindLocationToPlace(entity, x, z, 109);
							
							if (GameState.lastFilledX > -1 && GameState.lastFilledZ > -1) {
								EntityUtil.ModifyRating(entity, 2, 2);
								
								entity.SetAirRaw(GameState.lastFilledX, GameState.lastFilledZ, (byte)GameState.pickedResource);
								
								if(entity.GetSkyRaw(x, z) == 0) {
									entity.SetSkyRaw(x, z, 201);
								}
								
								if (GameState.pickedTileResult > -1) {
									entity.SetAirRaw(GameState.pickedFromX, GameState.pickedFromZ, empty);
									
									if(GameState.pickedFromX2 > -1 && GameState.pickedFromZ2 > -1) {
										entity.SetAirRaw(GameState.pickedFromX2, GameState.pickedFromZ2, empty);
									}
								}
							}
						}
						break;
					// With a 1 in 100 roll it writes 204 into one random orthogonal neighbour.
					// That neighbour must be passable and the entity must have no crystal.
					case 205:
						if (random.Next(100) == 0) {
							// Direction 0 is z-1, 1 is x-1, 2 is z+1 and 3 is x+1.
							int direction = random.Next(4);
							int setX, setZ;
							switch (direction) {
							case 0:
								setX = 0;
								setZ = -1;
								break;
							case 1:
								setX = -1;
								setZ = 0;
								break;
							case 2:
								setX = 0;
								setZ = 1;
								break;
							case 3:
								setX = 1;
								setZ = 0;
								break;
							default:
								setX = 0;
								setZ = -1;
								break;
							}

							if(TileUtil.IsPassable(entity.GetAir(x + setX, z + setZ)) && !entity.HasCrystal()) {
								entity.SetAir(x + setX, z + setZ, 204);
							}
						}
						break;
					// Tile 204 converts its own ground where it is 100, 101, 192 or 196, to 98 on
					// moons, 99 on planets and the clear tile otherwise. It then vanishes when air
					// 140 is adjacent, or else tries a random move.
					case 204:
						bool plasmaSupply = false;

						if(groundTile == 100 || groundTile == 101 || groundTile == 192 || groundTile == 196) {
							if(entity.type == EntityType.MoonType) {
								entity.SetGroundRaw(x, z, 98);
							} else if(entity.type == EntityType.PlanetType) {
								entity.SetGroundRaw(x, z, 99);
							} else {
								entity.SetGroundRaw(x, z, empty);
							}
						}

						if(entity.GetAir(x, z - 1) == 140 || entity.GetAir(x, z + 1) == 140 || entity.GetAir(x - 1, z) == 140 || entity.GetAir(x + 1, z) == 140) {
							plasmaSupply = true;
						}

						if(plasmaSupply) {
							entity.SetAirRaw(x, z, empty);
						} else {
							bool spawnAnother = false;

							// Here direction 0 is z-1, 1 is x+1, 2 is z+1 and 3 is x-1. A move
							// needs a non-zero ground and passable air at the destination and
							// stays inside the width and editable depth.
							switch (random.Next(4)) {
							case 0:
								if (z > 0) {
									if (entity.GetGroundRaw(x, z - 1) != 0 && TileUtil.IsPassable(entity.GetAirRaw(x, z - 1))) {
										entity.SetAirRaw(x, z, empty);
										entity.SetAirRaw(x, z - 1, airTile);

										// The active entry is shifted with the tile, so it keeps
										// pointing at the moved tile rather than the vacated cell.
										GameState.activeTiles[activeTileIndex] = ActiveTile.ChangeZ(GameState.activeTiles[activeTileIndex], -1);
									}

									// When the neighbour in the chosen direction holds 205, both
									// cells are set to the clear value and SystemUtil.AddSpores is
									// called once for the system.
									if (entity.GetAirRaw(x, z - 1) == 205) {
										spawnAnother = true;
										entity.SetAirRaw(x, z, empty);
										entity.SetAirRaw(x, z - 1, empty);
									}
								}
								break;
							case 2:
								if (z < entity.GetEditableDepth() - 1) {
									if (entity.GetGroundRaw(x, z + 1) != 0 && TileUtil.IsPassable(entity.GetAirRaw(x, z + 1))) {
										entity.SetAirRaw(x, z, empty);
										entity.SetAirRaw(x, z + 1, airTile);

										GameState.activeTiles[activeTileIndex] = ActiveTile.ChangeZ(GameState.activeTiles[activeTileIndex], 1);
									}

									if (entity.GetAirRaw(x, z + 1) == 205) {
										spawnAnother = true;
										entity.SetAirRaw(x, z, empty);
										entity.SetAirRaw(x, z + 1, empty);
									}
								}
								break;
							case 1:
								if (x < entity.GetWidth() - 1) {
									if (entity.GetGroundRaw(x + 1, z) != 0 && TileUtil.IsPassable(entity.GetAirRaw(x + 1, z))) {
										entity.SetAirRaw(x, z, empty);
										entity.SetAirRaw(x + 1, z, airTile);

										GameState.activeTiles[activeTileIndex] = ActiveTile.ChangeX(GameState.activeTiles[activeTileIndex], 1);
									}

									if (entity.GetAirRaw(x + 1, z) == 205) {
										spawnAnother = true;
										entity.SetAirRaw(x, z, empty);
										entity.SetAirRaw(x + 1, z, empty);
									}
								}
								break;
							case 3:
								if (x > 0) {
									if (entity.GetGroundRaw(x - 1, z) != 0 && TileUtil.IsPassable(entity.GetAirRaw(x - 1, z))) {
										entity.SetAirRaw(x, z, empty);
										entity.SetAirRaw(x - 1, z, airTile);

										GameState.activeTiles[activeTileIndex] = ActiveTile.ChangeX(GameState.activeTiles[activeTileIndex], -1);
									}

									if (entity.GetAirRaw(x - 1, z) == 205) {
										spawnAnother = true;
										entity.SetAirRaw(x, z, empty);
										entity.SetAirRaw(x - 1, z, empty);
									}
								}
								break;
							}

							if(spawnAnother) {
								SystemUtil.AddSpores(system);
							}
						}
						break;
					// Moves like tile 204 but never vanishes. On ground 100 or 101 it first
					// converts the ground the same way and chooses what it leaves behind.
					case 233:
						if(groundTile == 100 || groundTile == 101) {
							if(entity.type == EntityType.MoonType) {
								entity.SetGroundRaw(x, z, 98);
							} else if(entity.type == EntityType.PlanetType) {
								entity.SetGroundRaw(x, z, 99);
							} else {
								entity.SetGroundRaw(x, z, empty);
							}

							// It leaves 96 on a roll of 0 to 69, 65 on 70 to 89 and 133 on 90 to
							// 99. For example, a roll of 75 leaves 65. If the move fails this
							// step, the rolled value is not used.
							int randomRoll = random.Next(100);
							if(randomRoll < 70) {
								empty = 96;
							} else if(randomRoll < 90) {
								empty = 65;
							} else {
								empty = 133;
							}
						}

						int randomDirection = random.Next(4);

						switch (randomDirection) {
						case 0:
							if (z > 0 && entity.GetGroundRaw(x, z - 1) != 0 && TileUtil.IsPassable(entity.GetAirRaw(x, z - 1))) {
								entity.SetAirRaw(x, z, empty);
								entity.SetAirRaw(x, z - 1, airTile);

								GameState.activeTiles[activeTileIndex] = ActiveTile.ChangeZ(GameState.activeTiles[activeTileIndex], -1);
							}
							break;
						case 2:
							if (z < entity.GetEditableDepth() - 1 && entity.GetGroundRaw(x, z + 1) != 0 && TileUtil.IsPassable(entity.GetAirRaw(x, z + 1))) {
								entity.SetAirRaw(x, z, empty);
								entity.SetAirRaw(x, z + 1, airTile);

								GameState.activeTiles[activeTileIndex] = ActiveTile.ChangeZ(GameState.activeTiles[activeTileIndex], 1);	
							}
							break;
						case 1:
							if (x < entity.GetWidth() - 1 && entity.GetGroundRaw(x + 1, z) != 0 && TileUtil.IsPassable(entity.GetAirRaw(x + 1, z))) {
								entity.SetAirRaw(x, z, empty);
								entity.SetAirRaw(x + 1, z, airTile);

								GameState.activeTiles[activeTileIndex] = ActiveTile.ChangeX(GameState.activeTiles[activeTileIndex], 1);	
							}
							break;
						case 3:
							if (x > 0 && entity.GetGroundRaw(x - 1, z) != 0 && TileUtil.IsPassable(entity.GetAirRaw(x - 1, z))) {
								entity.SetAirRaw(x, z, empty);
								entity.SetAirRaw(x - 1, z, airTile);

								GameState.activeTiles[activeTileIndex] = ActiveTile.ChangeX(GameState.activeTiles[activeTileIndex], -1);	
							}
							break;
						}
						break;
					// Consumes a neighbour from the 3x3 sample when it differs from the clear tile
					// and a connected 127 is used. Rating 2 drops by 2 and the sky is marked 203
					// if it is unset.
					case 112:
						PickResource(entity, groundTile, airTile, x, z);
						
						if (GameState.pickedTileResult > -1 && GameState.pickedTileResult != empty && TileUtil.UseConnectedResource(entity, x, z, 127, empty)) {
							EntityUtil.ModifyRating(entity, 2, -2);

							entity.SetAirRaw(GameState.pickedFromX, GameState.pickedFromZ, empty);

							if(entity.GetSkyRaw(x, z) == 0) {
								entity.SetSkyRaw(x, z, 203);
							}
						}
						break;
					// Consumes a 40 from the 3x3 sample when a connected 127 is used, and raises
					// rating 0 by 5.
					case 124:
						PickResource(entity, groundTile, airTile, x, z);
						
						if(GameState.pickedTileResult > -1 && TileUtil.UseConnectedResource(entity, x, z, 127, empty)) {
							EntityUtil.ModifyRating(entity, 0, 5);
							entity.SetAirRaw(GameState.pickedFromX, GameState.pickedFromZ, empty);
						}
						break;
					// Moves the sampled tile to a flood-filled spot and replaces the source with
					// pickedTileResult, or with the clear value if that is -1. For example, a
					// sampled 116 places 18 and leaves 115 behind.
					case 113:
						PickResource(entity, groundTile, airTile, x, z);
						
						if (GameState.pickedResource > -1 && TileUtil.UseConnectedResource(entity, x, z, 127, empty)) {
							// The picked cell is set as the cancel position, and the placement
							// below is skipped if cancelFlood comes back true.
							GameState.cancelFloodOnX = GameState.pickedFromX;
							GameState.cancelFloodOnZ = GameState.pickedFromZ;

							FloodFillUtil.FindLocationToPlace(entity, x, z, 109);
							
							if (!GameState.cancelFlood && GameState.lastFilledX > -1 && GameState.lastFilledZ > -1) {
								entity.SetAirRaw(GameState.lastFilledX, GameState.lastFilledZ, (byte)GameState.pickedResource);
								entity.SetAirRaw(GameState.pickedFromX, GameState.pickedFromZ, GameState.pickedTileResult > -1 ? (byte)GameState.pickedTileResult : empty);
							}
						}
						break;
					// For these ids, tile 17 or 140 adjacent removes the tile. Otherwise, with
					// ground 1 adjacent, a 1 in 100 roll advances it to the next id, for example
					// 114 to 115.
					case 114:
					case 115:
					case 118:
					case 119:
					case 154:
					case 155:
						if (TileUtil.IsAdjacentToAir(entity, x, z, 17) || TileUtil.IsAdjacentToAir(entity, x, z, 140) ||
						    TileUtil.IsAdjacentToGround(entity, x, z, 17) || TileUtil.IsAdjacentToGround(entity, x, z, 140)) {
							entity.SetAir(x, z, empty);
						} else if (TileUtil.IsAdjacentToGround(entity, x, z, 1) && random.Next(100) == 0) {
							entity.SetAir(x, z, (byte)(airTile + 1));
						}
						break;
					// Advances to the next id on a 1 in 100 roll with no other condition.
					case 158:
					case 159:
						if (random.Next(100) == 0) {
							entity.SetAir(x, z, (byte)(airTile + 1));
						}
						break;
					// Without ground 1 adjacent, a 1 in 100 roll clears the air and sets the sky
					// to 194.
					case 160:
						if (!TileUtil.IsAdjacentToGround(entity, x, z, 1) && random.Next(100) == 0) {
							entity.SetAir(x, z, empty);
							entity.SetSky(x, z, 194);
						}
						break;
					// A 1 in 20 pick of 142 is placed by flood fill starting two cells toward
					// lower z.
					case 213:
						PickResource(entity, groundTile, airTile, x, z);
						
						if (GameState.pickedResource > -1) {
							FloodFillUtil.FindLocationToPlace(entity, x, z - 2, 109);
							
							if (GameState.lastFilledX > -1 && GameState.lastFilledZ > -1) {
								entity.SetAirRaw(GameState.lastFilledX, GameState.lastFilledZ, (byte)GameState.pickedResource);
							}
						}
						break;
					// Each step changes one random cell. With an atmosphere, air 0 is left alone,
					// air 93 becomes 15, and other cells move their ground along 98 or 102 to 99,
					// then 100, then 101. The last step happens only when all four neighbours are
					// already 100.
					case 215:
						if(entity.HasAtmosphere()) {
							int terraformX = random.Next(entity.GetWidth());
							int terraformZ = random.Next(entity.GetEditableDepth());

							switch(entity.GetAir(terraformX, terraformZ)) {
								case 0:
									break;
								case 93:
									entity.SetAir(terraformX, terraformZ, 15);
									break;
								default:
									switch(entity.GetGround(terraformX, terraformZ)) {
										case 98:
										case 102:
											entity.SetGround(terraformX, terraformZ, 99);
											break;
										case 99:
											entity.SetGround(terraformX, terraformZ, 100);
											break;
										case 100:
											if(entity.GetGround(terraformX - 1, terraformZ) == 100 && entity.GetGround(terraformX + 1, terraformZ) == 100 && entity.GetGround(terraformX, terraformZ - 1) == 100 && entity.GetGround(terraformX, terraformZ + 1) == 100) {
												entity.SetGround(terraformX, terraformZ, 101);
											}
											break;
									}
									break;
							}
						} else {
							// Without an atmosphere, a random cell with ground but no air gets air
							// 15, and the entity's clear tile is recomputed.
							int terraformX = random.Next(entity.GetWidth());
							int terraformZ = random.Next(entity.GetEditableDepth());

							if(entity.GetGround(terraformX, terraformZ) > 0 && entity.GetAir(terraformX, terraformZ) == 0) {
								entity.SetAir(terraformX, terraformZ, 15);

								// The clear tile is read before and after UpdateClearTile. A
								// change to 15 is what triggers filling every grounded, air-0 cell
								// below.
								byte firstTile = entity.GetClearTile();

								entity.UpdateClearTile();

								byte secondTile = entity.GetClearTile();

								if(secondTile == 15 && firstTile != secondTile) {// relight the entire entity
									for(int resetX = 0; resetX < entity.GetWidth(); resetX++) {
										for(int resetZ = 0; resetZ < entity.GetEditableDepth(); resetZ++) {
											if(entity.GetGround(resetX, resetZ) > 0 && entity.GetAir(resetX, resetZ) == 0) {
												entity.SetAir(resetX, resetZ, secondTile);
											}
										}
									}
								}
							}
						}
						break;
					// Only marks the entity's energy funnel as charged each pass.
					case 217:
						entity.hasChargedEnergyFunnel = true;
						break;
					// Uses the 127 connection only, with no 97 check. It places the picked 97 by
					// flood fill and clears both sources.
					case 117:
						GameState.pickedFromX2 = GameState.pickedFromZ2 = -1;
						PickResource(entity, groundTile, airTile, x, z);
						
						if(GameState.pickedResource > -1 && !TileUtil.IsPassable((byte)GameState.pickedResource) && TileUtil.UseConnectedResource(entity, x, z, 127, empty)) {
							FloodFillUtil.FindLocationToPlace(entity, x, z, 109);
							
							if (GameState.lastFilledX > -1 && GameState.lastFilledZ > -1) {
								EntityUtil.ModifyRating(entity, 2, 2);
								
								entity.SetAirRaw(GameState.lastFilledX, GameState.lastFilledZ, (byte)GameState.pickedResource);
								
								if (GameState.pickedTileResult > -1) {
									entity.SetAirRaw(GameState.pickedFromX, GameState.pickedFromZ, empty);
									
									if(GameState.pickedFromX2 > -1 && GameState.pickedFromZ2 > -1) {
										entity.SetAirRaw(GameState.pickedFromX2, GameState.pickedFromZ2, empty);
									}
								}
							}
						}
						break;
				}
			} catch (IndexOutOfRangeException) {
				ProgramUtil.Warn("Something's going wrong processing " + ProgramState.language.GetTileName(airTile));
			}
		}

		/// <summary>
		/// Rolls an offset of -2 to 2 on each axis. With an atmosphere, air 15 or 239 there becomes
		/// 17 and rating 1 drops by 2. Otherwise an existing 17 there is reverted to the clear
		/// tile, with or without an atmosphere, and rating 1 gains 2 only while ratingTourism is
		/// above 0.
		/// </summary>
		void GeneratePollution(Entity entity, int x, int z) {
			int setX = x + random.Next(-2, 3);
			int setZ = z + random.Next(-2, 3);

			if (entity.HasAtmosphere() && (entity.GetAir(setX, setZ) == 15 || entity.GetAir(setX, setZ) == 239)) {
				entity.SetAir(setX, setZ, 17);

				EntityUtil.ModifyRating(entity, 1, -2);
			} else if (entity.GetAir(setX, setZ) == 17) {
				entity.SetAir(setX, setZ, entity.GetClearTile());

				if (entity.ratingTourism > 0) {
					EntityUtil.ModifyRating(entity, 1, 2);
				}
			}
		}

		/// <summary>
		/// Decides what the tile at x, z draws from around it and writes the outcome to GameState.
		/// pickedResource is the tile to produce, pickedTileResult is what to leave at the source,
		/// and pickedFromX/Z is the source. TileIsNearby may also set pickedFromX2/Z2.
		/// </summary>
		void PickResource(Entity entity, byte groundTile, byte airTile, int x, int z) {
			// Both results start at -1, which callers read as nothing found. The pickedFrom
			// coordinates are not reset and may hold a previous pick's values.
			GameState.pickedResource = -1;
			GameState.pickedTileResult = -1;

			switch (airTile) {
				// A 1 in 10 roll succeeds. Of those, 1 in 100 gives 144 and the rest give the
				// ground tile. That makes 144 a 1 in 1000 chance and the ground 99 in 1000.
				case 105:
					if (TileUtil.IsMinable(groundTile)) {
						if (random.Next(10) == 0) {
							if (random.Next(100) == 0) {
								GameState.pickedResource = 144;
							} else {
								GameState.pickedResource = groundTile;
							}
						}
					}
					break;
				// On extractable ground it uses the same 1 in 10 and 1 in 100 rolls, with 129 as
				// the rare result and some grounds mapped to other ids.
				case 106:
					if (TileUtil.IsExtractable(groundTile)) {
						if (random.Next(10) == 0) {
							if (random.Next(100) == 0) {
								GameState.pickedResource = 129;
							} else {
								switch (groundTile) {
									case 1:
										GameState.pickedResource = 32;
										break;
									case 11:
										GameState.pickedResource = 42;
										break;
									case 15:
										GameState.pickedResource = 46;
										break;
									case 16:
										GameState.pickedResource = 142;
										break;
									case 17:
										GameState.pickedResource = 48;
										break;
									default:
										GameState.pickedResource = groundTile;
										break;
								}
							}
						}
					} else {
						// random.Next(5) - 2 gives -2 to 2, so the source is a random cell in the
						// 5x5 square around the tile, the tile itself included.
						GameState.pickedFromX = x + random.Next(5) - 2;
						GameState.pickedFromZ = z + random.Next(5) - 2;

						switch (entity.GetAir(GameState.pickedFromX, GameState.pickedFromZ)) {
							case 204:
							case 233:
								GameState.pickedTileResult = entity.GetClearTile();
								GameState.pickedResource = 128;
								break;
							case 17:
								GameState.pickedResource = 48;
								break;
							default:
								if (random.Next(10) == 0 && entity.HasAtmosphere()) {
									GameState.pickedResource = 46;
								}
								break;
						}
					}
					break;
				// A sampled tile in the table gives pickedTileResult 255 and a mapped resource.
				// Some inputs give a different result when their partner tile lies within 2 cells.
				// Anything else gives pickedResource 0, which the caller's > 0 test rejects.
				case 107:
					GameState.pickedFromX = x + random.Next(5) - 2;
					GameState.pickedFromZ = z + random.Next(5) - 2;

					switch (entity.GetAir(GameState.pickedFromX, GameState.pickedFromZ)) {
						case 2:
							GameState.pickedTileResult = 255;
							if (TileIsNearby(entity, x, z, 6)) {
								GameState.pickedResource = 65;
							} else {
								GameState.pickedResource = 33;
							}
							break;
						case 3:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 34;
							break;
						case 4:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 35;
							break;
						case 5:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 36;
							break;
						case 6:
							GameState.pickedTileResult = 255;
							if (TileIsNearby(entity, x, z, 2)) {
								GameState.pickedResource = 65;
							} else {
								GameState.pickedResource = 37;
							}
							break;
						case 7:
							GameState.pickedTileResult = 255;
							if (TileIsNearby(entity, x, z, 12)) {
								GameState.pickedResource = 64;
							} else {
								GameState.pickedResource = 38;
							}
							break;
						case 8:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 39;
							break;
						case 9:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 40;
							break;
						case 10:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 41;
							break;
						case 12:
							GameState.pickedTileResult = 255;
							if (TileIsNearby(entity, x, z, 7)) {
								GameState.pickedResource = 64;
							} else {
								GameState.pickedResource = 43;
							}
							break;
						case 13:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 44;
							break;
						case 14:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 45;
							break;
						default:
							GameState.pickedResource = 0;
							break;
					}
					break;
				// Like the 107 table but with other inputs. For inputs 2, 6, 7 and 12 a resource
				// is produced only when the partner tile is nearby. For 10 and 142 the result is
				// left at -1 unless the partner is found.
				case 108:
					GameState.pickedFromX = x + random.Next(5) - 2;
					GameState.pickedFromZ = z + random.Next(5) - 2;

					switch (entity.GetAir(GameState.pickedFromX, GameState.pickedFromZ)) {
						case 2:
							GameState.pickedTileResult = 255;
							if (TileIsNearby(entity, x, z, 6)) {
								GameState.pickedResource = 65;
							}
							break;
						case 6:
							GameState.pickedTileResult = 255;
							if (TileIsNearby(entity, x, z, 2)) {
								GameState.pickedResource = 65;
							}
							break;
						case 7:
							GameState.pickedTileResult = 255;
							if (TileIsNearby(entity, x, z, 12)) {
								GameState.pickedResource = 64;
							}
							break;
						case 10:
							if (TileIsNearby(entity, x, z, 142)) {
								GameState.pickedTileResult = 255;
								GameState.pickedResource = 66;
							}
							break;
						case 12:
							GameState.pickedTileResult = 255;
							if (TileIsNearby(entity, x, z, 7)) {
								GameState.pickedResource = 64;
							}
							break;
						case 32:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 128;
							break;
						case 33:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 129;
							break;
						case 34:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = Constant.EXT_TYPE_CONSUMABLE_PETRO;
							break;
						case 35:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 131;
							break;
						case 36:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 132;
							break;
						case 37:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 133;
							break;
						case 38:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 134;
							break;
						case 39:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 135;
							break;
						case 40:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 136;
							break;
						case 41:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 137;
							break;
						case 42:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 138;
							break;
						case 43:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 139;
							break;
						case 44:
						case 48:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 140;
							break;
						case 45:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 141;
							break;
						case 47:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 209;
							break;
						case 49:
							GameState.pickedTileResult = 255;
							
							byte lootChance = 0;

							int lootRandom = random.Next(100);
							// Each row holds an id and a cumulative upper bound. The roll of 0 to
							// 99 selects the row whose range runs from the previous bound up to
							// but not including its own. For instance, with bounds 50 then 80, a
							// roll of 65 picks the second row. A roll at or past the last bound
							// leaves pickedResource at -1.
							for (int i = 0; i < Constant.OLD_PARTS_LOOT_TABLE.GetLength(0); i++) {
								if (lootRandom >= lootChance && lootRandom < Constant.OLD_PARTS_LOOT_TABLE[i, 1]) {
									GameState.pickedResource = (byte)Constant.OLD_PARTS_LOOT_TABLE[i, 0];
								}
								lootChance = (byte)Constant.OLD_PARTS_LOOT_TABLE[i, 1];
							}
							break;
						case 64:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = 143;
							break;
						case 65:
							GameState.pickedTileResult = 255;
							GameState.pickedResource = Constant.EXT_TYPE_CONSUMABLE_PETRO;
							break;
						case 142:
							if (TileIsNearby(entity, x, z, 10)) {
								GameState.pickedTileResult = 255;
								GameState.pickedResource = 66;
							}
							break;
						default:
							GameState.pickedResource = 0;
							break;
					}
					break;
				// Checks the four neighbours for 1 in ground or air, in the order x-1, x+1, z-1,
				// z+1. A neighbouring air 32 found by the second chain overrides that. With no
				// match the resource stays -1.
				case 111:
					if (entity.GetGround(x - 1, z) == 1 || entity.GetAir(x - 1, z) == 1) {
						GameState.pickedFromX = x - 1;
						GameState.pickedFromZ = z;
						GameState.pickedResource = 1;
					} else if (entity.GetGround(x + 1, z) == 1 || entity.GetAir(x + 1, z) == 1) {
						GameState.pickedFromX = x + 1;
						GameState.pickedFromZ = z;
						GameState.pickedResource = 1;
					} else if (entity.GetGround(x, z - 1) == 1 || entity.GetAir(x, z - 1) == 1) {
						GameState.pickedFromX = x;
						GameState.pickedFromZ = z - 1;
						GameState.pickedResource = 1;
					} else if (entity.GetGround(x, z + 1) == 1 || entity.GetAir(x, z + 1) == 1) {
						GameState.pickedFromX = x;
						GameState.pickedFromZ = z + 1;
						GameState.pickedResource = 1;
					}

					if (entity.GetAir(x - 1, z) == 32) {
						GameState.pickedFromX = x - 1;
						GameState.pickedFromZ = z;
						GameState.pickedResource = 32;
					} else if (entity.GetAir(x + 1, z) == 32) {
						GameState.pickedFromX = x + 1;
						GameState.pickedFromZ = z;
						GameState.pickedResource = 32;
					} else if (entity.GetAir(x, z - 1) == 32) {
						GameState.pickedFromX = x;
						GameState.pickedFromZ = z - 1;
						GameState.pickedResource = 32;
					} else if (entity.GetAir(x, z + 1) == 32) {
						GameState.pickedFromX = x;
						GameState.pickedFromZ = z + 1;
						GameState.pickedResource = 32;
					}
					break;
				// Samples the 3x3 square and accepts tiles below 86 or from 128 to 191 as the tile
				// to consume.
				case 112:
					GameState.pickedFromX = x + random.Next(3) - 1;
					GameState.pickedFromZ = z + random.Next(3) - 1;

					byte otherTile = entity.GetAir(GameState.pickedFromX, GameState.pickedFromZ);

					if (otherTile < 86 || otherTile > 127 && otherTile < 192) {
						GameState.pickedTileResult = otherTile;
					}
					break;
				case 113:
					GameState.pickedFromX = x + random.Next(5) - 2;
					GameState.pickedFromZ = z + random.Next(5) - 2;
					
					byte mix = entity.GetAir(GameState.pickedFromX, GameState.pickedFromZ);
					
					// set repairs
					if(mix == groundTile && entity.GetGround(GameState.pickedFromX, GameState.pickedFromZ) == 109) {
						// A sampled tile equal to the tile's own ground, on a cell whose ground is
						// 109, is taken as the resource. The break here leaves the outer switch,
						// so the table below is skipped.
						if (mix < 86 || mix == 97 || (mix > 127 && mix < 192)) {
							GameState.pickedResource = mix;
							break;
						}
					}
					
					// Each listed input yields a resource and leaves the id one lower behind, for
					// example 160 gives 21 and leaves 159.
					switch (mix) {
						case 116:
							GameState.pickedTileResult = 115;
							GameState.pickedResource = 18;
							break;
						case 120:
							GameState.pickedTileResult = 119;
							GameState.pickedResource = 129;
							break;
						case 160:
							GameState.pickedTileResult = 159;
							GameState.pickedResource = 21;
							break;
						case 156:
							GameState.pickedTileResult = 155;
							GameState.pickedResource = 19;
							break;
					}
					break;
				// Samples the 5x5 square. An 18, 19 or 22 yields 97 only when a 133 is within 2
				// cells, and a 133 yields 97 only when one of those three is nearby. Both set 255
				// as the result.
				case 117:
					GameState.pickedFromX = x + random.Next(5) - 2;
					GameState.pickedFromZ = z + random.Next(5) - 2;
					
					byte digTile = entity.GetAir(GameState.pickedFromX, GameState.pickedFromZ);
					
					if (digTile == 18 || digTile == 19 || digTile == 22) {
						GameState.pickedTileResult = 255;

						if (TileIsNearby(entity, x, z, 133)) {
							GameState.pickedResource = 97;
						}
					} else if (digTile == 133) {
						GameState.pickedTileResult = 255;
						
						if (TileIsNearby(entity, x, z, 18) || 
						    TileIsNearby(entity, x, z, 19) || 
						    TileIsNearby(entity, x, z, 22)) {
							GameState.pickedResource = 97;
						}
					} else {
						GameState.pickedResource = 0;
					}
					break;
				case 124:
					GameState.pickedFromX = x + random.Next(3) - 1;
					GameState.pickedFromZ = z + random.Next(3) - 1;
					
					byte forestTile = entity.GetAir(GameState.pickedFromX, GameState.pickedFromZ);
					if (forestTile == 40) {
						GameState.pickedTileResult = forestTile;
					}
					break;
				// Has a 1 in 20 chance per step to produce 142, with no source cell.
				case 213:
					if (random.Next(20) == 0) {
						GameState.pickedResource = 142;
					}
					break;
			}
		}

		/// <summary>
		/// Scans the 5x5 square around x, z, the centre included, with x in the outer loop. It
		/// records the first match in pickedFromX2/Z2 and stops there.
		/// </summary>
		bool TileIsNearby(Entity entity, int x, int z, byte tile) {
			for (int nearbyX = x - 2; nearbyX <= x + 2; nearbyX++) {
				for (int nearbyZ = z - 2; nearbyZ <= z + 2; nearbyZ++) {
					if (entity.GetAir(nearbyX, nearbyZ) == tile) {
						GameState.pickedFromX2 = nearbyX;
						GameState.pickedFromZ2 = nearbyZ;

						return true;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Public and keyed to GameState.lastCountdownTime rather than a field here. The
		/// self-destruct countdown steps once per second.
		/// </summary>
		public void ProcessDestructionTimer(long currentTime) {
			if(currentTime >= GameState.lastCountdownTime + 1000) {
				ShipUtil.ProcessSelfDestructCountdown(beeper);
				GameState.lastCountdownTime = currentTime;
			}
		}

		void ProcessShootingStarTimer(long currentTime) {
			if(currentTime >= lastShootingStarUpdate + 20) {
				GameUtil.ProcessShootingStar();
				lastShootingStarUpdate = currentTime;
			}
		}


		/// <summary>
		/// Ship movement steps every 100 ms.
		/// </summary>
		void ProcessShipsTimer(long currentTime) {
			if(currentTime >= lastShipsUpdate + 100) {
				ShipUtil.ProcessShips();
				lastShipsUpdate = currentTime;
			}
		}

		/// <summary>
		/// Bounties are processed once a minute.
		/// </summary>
		void ProcessBountiesTimer(long currentTime) {
			if(currentTime >= lastBountiesUpdate + 60000) {
				CosmosUtil.ProcessBounties();
				lastBountiesUpdate = currentTime;
			}
		}

		void ProcessAnimationTimer(long currentTime) {
			if(currentTime >= lastAnimationUpdate + 20) { // 50fps
				// entity animation timers
				GameState.pulsarAngle += -1f;
		        // Each angle is kept within 0 to 360 after its step. For example, pulsarAngle 0
		        // minus 1 gives -1, which wraps to 359.
		        if (GameState.pulsarAngle > 360) {
		            GameState.pulsarAngle -= 360;
		        }
		        if (GameState.pulsarAngle < 0) {
		            GameState.pulsarAngle += 360;
		        }

		        // wormAngle advances by 4 per 20 ms step, so it turns faster than the pulsar and
		        // wormhole angles.
		        GameState.wormAngle += 4;
		        if (GameState.wormAngle > 360) {
		            GameState.wormAngle -= 360;
		        }
		        if (GameState.wormAngle < 0) {
		            GameState.wormAngle += 360;
		        }

		        // wormholeAngle falls by 0.1 per step, taking 3600 steps, about 72 seconds at 50
		        // steps a second, for a full turn.
		        GameState.wormholeAngle += -0.1f;
		        if (GameState.wormholeAngle > 360) {
		            GameState.wormholeAngle -= 360;
		        }
		        if (GameState.wormholeAngle < 0) {
		            GameState.wormholeAngle += 360;
		        }

				lastAnimationUpdate = currentTime;
			}
		}
	}
}
