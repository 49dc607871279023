/*
 * Runs the star system view and keeps the ship's flight and the orbits going. Process reads keys
 * only in the outer perspective when no typing or key lock is active: it pans or cycles targets,
 * then handles the context menu. ProcessTimers runs every call, and ProcessInBackground runs it
 * alone. The stages share GameState: Go sets inEntity and clears bodyAvailable, ProcessTimers
 * flies toward that body and sets bodyAvailable on arrival, and only then is zooming in offered.
 */
using System;

namespace Game
{
	/* The star system view (zoom 100): choosing a body, flying to it, zooming in and out; the orbits keep turning
	 */
	class SystemProcessor
	{
		public const int SYSTEM_RADIUS = 200;

		private Input input;
		private Beeper beeper;
		private readonly Random random = new Random();

		/// <summary>
		/// Millisecond times of the last orbit and movement steps; both start at 0, so the first
		/// call runs both steps.
		/// </summary>
		private long lastMovementUpdate, lastOrbitUpdate;
		/// <summary>
		/// Movement steps still to skip after a move, set only while shipComponents[1] is on, so
		/// the ship then moves on every fourth step.
		/// </summary>
		private int moveTicks;

		public SystemProcessor(Input input, Beeper beeper)
		{
			this.input = input;
			this.beeper = beeper;
		}

		public void Process()
		{
			System system = PlayerUtil.GetCurrentSystem();
			if (GameState.perspective == 0 && !ProgramState.typing && !ProgramState.keyLock)
			{
				if (GameState.panningView)
				{
					ProcessPanning(system);
				}
				else
				{
					// Leaving pan mode always recentres the view on the system's origin.
					GameState.viewPanOffsetX = GameState.viewPanOffsetZ = 0;
					ProcessTargeting(system);
				}
				ProcessMenu(system, GameState.panningView ? Sdars.SYSTEM_PANNING_CONTEXT_MENU : Sdars.SYSTEM_NOT_PANNING_CONTEXT_MENU);
			}
			// The timers run even while keys are ignored, so flight and orbits never pause.
			ProcessTimers(system, ProgramUtil.GetMillis());
		}

		// While the player is in the ship's rooms: the flight and the orbits go on
		public void ProcessInBackground()
		{
			ProcessTimers(PlayerUtil.GetCurrentSystem(), ProgramUtil.GetMillis());
		}

		// The arrows move the view; the body nearest its centre becomes the target
		private void ProcessPanning(System system)
		{
			// The else-if chain moves one axis per call; with no key pressed it returns before
			// retargeting.
			int step = 4;
			if (input.upKey || input.wKey)
				GameState.viewPanOffsetZ = Math.Max(-SYSTEM_RADIUS, GameState.viewPanOffsetZ - step);
			else if (input.downKey || input.sKey)
				GameState.viewPanOffsetZ = Math.Min(SYSTEM_RADIUS, GameState.viewPanOffsetZ + step);
			else if (input.leftKey || input.aKey)
				GameState.viewPanOffsetX = Math.Max(-SYSTEM_RADIUS, GameState.viewPanOffsetX - step);
			else if (input.rightKey || input.dKey)
				GameState.viewPanOffsetX = Math.Min(SYSTEM_RADIUS, GameState.viewPanOffsetX + step);
			else
				return;
			int viewX = GameState.viewPanOffsetX, viewZ = GameState.viewPanOffsetZ;
			// Squared distances, so only a body strictly within 16 units wins: at (10, 12) from
			// the view 244 < 256 is taken, at (12, 12) 288 is not; with none the target stays.
			int nearest = -1, nearestDistance = 16 * 16;
			for (int i = 0; i < system.entities.Length; i++)
			{
				Entity entity = system.entities[i];
				if (entity == null)
					continue;
				int distance = (entity.x - viewX) * (entity.x - viewX) + (entity.z - viewZ) * (entity.z - viewZ);
				if (distance < nearestDistance)
				{
					nearest = i;
					nearestDistance = distance;
				}
			}
			if (nearest > -1)
				GameState.targetEntity = nearest;
		}

		// ↑/↓ go through the bodies
		private void ProcessTargeting(System system)
		{
			int action = Sdars.GetAction(Sdars.VERTICAL_MENU);
			if (action != Sdars.VERTICAL_MENU_UP && action != Sdars.VERTICAL_MENU_DOWN)
				return;
			int step = action == Sdars.VERTICAL_MENU_UP ? -1 : 1, count = system.entities.Length;
			for (int i = 1; i <= count; i++)
			{
				// The double modulo wraps negatives: with 5 slots and target 0, going up gives (-1
				// % 5 + 5) % 5 = 4; with no target, down starts at slot 0 and up at slot 4. After
				// count tries every slot is checked, the current one last; an empty array skips
				// the loop and beeps.
				int index = (((GameState.targetEntity < 0 ? (step > 0 ? -1 : count) : GameState.targetEntity) + step * i) % count + count) % count;
				if (system.entities[index] != null)
				{
					beeper.BeepMessage();
					GameState.targetEntity = index;
					return;
				}
			}
			beeper.BeepError();
		}

		private void ProcessMenu(System system, SdarsButton[] menu)
		{
			// The target is null for -1 or any index past the array, as after zooming out.
			Entity target = GameState.targetEntity > -1 && GameState.targetEntity < system.entities.Length ? system.entities[GameState.targetEntity] : null;
			Entity current = PlayerUtil.GetCurrentEntity(system);
			// Go stays offered for the current body only until the ship has arrived there.
			Sdars.availableActions[Sdars.ACTION_GO] = target != null && (GameState.targetEntity != GameState.inEntity || !GameState.bodyAvailable);
			Sdars.availableActions[Sdars.ACTION_WORMHOLE] = system.type == 3 && AttributeUtil.Contains(GameState.addons, (byte) Addon.Wormhole);
			Sdars.availableActions[Sdars.ACTION_FLAG] = target != null;
			Sdars.availableActions[Sdars.ACTION_ZOOM_IN] = GameState.bodyAvailable && current != null && HasMap(current);
			Sdars.availableActions[Sdars.ACTION_ZOOM_OUT] = true;
			switch (Sdars.GetAction(menu))
			{
				case Sdars.ACTION_GO:
					if (ActionUtil.CanPerform(2))
					{
						beeper.BeepAcknowledge();
						// Setting inEntity starts the flight that ProcessTimers performs;
						// bodyAvailable stays false until arrival.
						GameState.inEntity = GameState.targetEntity;
						GameState.bodyAvailable = false;
					}
					else
					{
						ActionUtil.FlagCannotPerform(beeper);
					}
					break;
				case Sdars.ACTION_WORMHOLE:
					CosmosUtil.UseWormhole(beeper);
					break;
				case Sdars.ACTION_FLAG:
					beeper.BeepAcknowledge();
					target.flagged = !target.flagged;
					break;
				case Sdars.ACTION_PAN:
				case Sdars.ACTION_DONT_PAN:
					// Each toggle clears the offset, so both modes start centred.
					Sdars.Reset();
					GameState.viewPanOffsetX = GameState.viewPanOffsetZ = 0;
					GameState.panningView = !GameState.panningView;
					break;
				case Sdars.ACTION_ZOOM_IN:
					beeper.BeepAcknowledge();
					// The surface view opens at the player's last spot on that body, with the
					// build UI closed.
					GameState.bodyCamPosX = GameState.bodyPosX = current.lastPlayerX;
					GameState.bodyCamPosZ = GameState.bodyPosZ = current.lastPlayerZ;
					GameState.flipSide = current.flipSide;
					GameState.buildMenuOpen = false;
					GameState.userInterface = 0;
					GameState.mineTick = 0;
					GameUtil.Transition(500, GameState.perspective);
					break;
				case Sdars.ACTION_ZOOM_OUT:
					beeper.BeepAcknowledge();
					// Leaving for the cosmos clears both the body and the target, so the ship
					// drifts freely next time.
					GameState.inEntity = GameState.targetEntity = -1;
					GameState.bodyAvailable = false;
					GameState.viewPanOffsetX = GameState.viewPanOffsetZ = 0;
					GameUtil.Transition(1, GameState.perspective);
					break;
			}
		}

		// Rocks, moons, planets, gas giants, stations and comets have a surface to zoom into
		public static bool HasMap(Entity entity)
		{
			return entity.type <= EntityType.GasGiantType || entity.type == EntityType.StationType || entity.type == EntityType.CometType;
		}

		// The orbits turn every 100 ms; at zoom 100 the ship flies to its body, or drifts
		public void ProcessTimers(System system, long currentTime)
		{
			// The timestamp takes the current time, so late calls do not catch up: steps at 0,
			// 250, 350, not 0, 100, 200.
			if (currentTime >= lastOrbitUpdate + 100)
			{
				system.Tick();
				lastOrbitUpdate = currentTime;
			}
			if (GameState.zoom != 100 || currentTime < lastMovementUpdate + 100)
				return;
			lastMovementUpdate = currentTime;
			Entity entity = PlayerUtil.GetCurrentEntity(system);
			if (entity == null)
			{
				if (GameState.dampeners)
				{
					// Dampeners cut speed by a tenth each 100 ms step: 2.0, 1.8, 1.62; the integer
					// position truncates the real one.
					GameState.systemVelocityX *= 0.9f;
					GameState.systemVelocityZ *= 0.9f;
				}
				GameState.systemRealX = Math.Clamp(GameState.systemRealX + GameState.systemVelocityX, -SYSTEM_RADIUS, SYSTEM_RADIUS);
				GameState.systemRealZ = Math.Clamp(GameState.systemRealZ + GameState.systemVelocityZ, -SYSTEM_RADIUS, SYSTEM_RADIUS);
				GameState.systemPosX = (int) GameState.systemRealX;
				GameState.systemPosZ = (int) GameState.systemRealZ;
				GameState.bodyAvailable = false;
				return;
			}
			int deltaX = entity.x - GameState.systemPosX, deltaZ = entity.z - GameState.systemPosZ;
			// Within one unit on both axes the ship snaps to the body, and keeps snapping as the
			// body orbits.
			if (Math.Abs(deltaX) <= 1 && Math.Abs(deltaZ) <= 1)
			{
				GameState.systemPosX = entity.x;
				GameState.systemPosZ = entity.z;
				GameState.bodyAvailable = true;
			}
			else if (moveTicks > 0)
			{
				moveTicks--;
			}
			else
			{
				// At most 3 units per axis a step: a delta of (10, -2) moves (+3, -2).
				GameState.systemPosX += Math.Sign(deltaX) * Math.Min(3, Math.Abs(deltaX));
				GameState.systemPosZ += Math.Sign(deltaZ) * Math.Min(3, Math.Abs(deltaZ));
				// Twelve 30° headings clockwise from -z: a body straight at -z gives 0, one at +x
				// gives 3, one at -x gives -3 + 12 = 9.
				GameState.shipDirection = (byte) ((int) Math.Round(Math.Atan2(deltaX, -deltaZ) * 180 / Math.PI / 30 + 12) % 12);
				if (GameState.shipComponents[1])
					moveTicks = 3;
			}
			// Syncing the real position and zeroing velocity makes any later drift start at rest
			// from here.
			GameState.systemRealX = GameState.systemPosX;
			GameState.systemRealZ = GameState.systemPosZ;
			GameState.systemVelocityX = GameState.systemVelocityZ = 0;
		}
	}
}
