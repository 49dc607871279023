/*
 * Runs one frame of the Maze Base game. While playing, the camera moves one unit per 50 ms toward
 * eight times the player's tile position and turns 5 degrees a frame toward the player's
 * direction. Baddies step every BADDIE_STEP_MILLIS, and CheckTile settles whatever shares the
 * player's tile. Controls are read only once the camera has fully arrived and turned, so the
 * player moves a tile at a time. After a loss or a win, Space or Enter restarts through
 * MiniGameUtil.ResetMazeBase.
 */
using System;

namespace Game.MazeBase
{
	/* Room 11: the Maze Base arcade game. The camera glides and turns as in the interior; L and Esc are the interior's
	 */
	class MazeBaseProcessor
	{
		private Input input;
		private Beeper beeper;
		private long lastMoveTime, lastBaddieTime;

		public MazeBaseProcessor(Input input, Beeper beeper)
		{
			this.input = input;
			this.beeper = beeper;
		}

		public void Process()
		{
			if (MazeBaseGameState.state != 1)
			{
				if (input.spaceKey || input.enterKey)
				{
					beeper.BeepAcknowledge();
					MiniGameUtil.ResetMazeBase();
				}
				return;
			}

			long currentMillis = ProgramUtil.GetMillis();

			if (MazeBaseGameState.vignetteTicks > 0)
			{
				MazeBaseGameState.vignetteTicks--;
			}

			if (currentMillis >= lastMoveTime + 50L)
			{
				// Math.Sign moves one unit per tick, so going from a camera x of 16 to tile 3
				// (target 24) takes 8 ticks, about 400 ms.
				GameState.camera3dX += Math.Sign(8d * GameState.player3dX - GameState.camera3dX);
				GameState.camera3dZ += Math.Sign(8d * GameState.player3dZ - GameState.camera3dZ);
				lastMoveTime = currentMillis;
			}

			// The angle still to turn is wrapped to 0 to 360; up to 180 turns +5, else −5, so
			// facing 0 with direction 6 (270°) gives 270 and the camera turns down to 355, 350 and
			// so on.
			double turn = MathsUtil.WrapValue(GameState.player3dDirection * 45 - GameState.camera3dAngleY);
			if (turn != 0)
			{
				GameState.camera3dAngleY = MathsUtil.WrapValue(GameState.camera3dAngleY + (turn <= 180 ? 5 : -5));
			}

			if (currentMillis >= lastBaddieTime + MazeBaseConstant.BADDIE_STEP_MILLIS)
			{
				MoveBaddies();
				lastBaddieTime = currentMillis;
			}

			bool atRest = turn == 0 && GameState.camera3dX == 8d * GameState.player3dX && GameState.camera3dZ == 8d * GameState.player3dZ;
			CheckTile(atRest);

			// State is checked again because CheckTile may have just ended the game.
			if (atRest && MazeBaseGameState.state == 1)
			{
				ProcessControls();
			}
		}

		private void ProcessControls()
		{
			byte direction = GameState.player3dDirection;

			if (input.upKey || input.wKey)
			{
				Step(direction);
			}
			else if (input.downKey || input.sKey)
			{
				// Only the four even directions are used: +4 is backwards, and +6 and +2 are the
				// two sides for A and D.
				Step(MathsUtil.WrapDirection(direction + 4));
			}
			else if (input.aKey)
			{
				Step(MathsUtil.WrapDirection(direction + 6));
			}
			else if (input.dKey)
			{
				Step(MathsUtil.WrapDirection(direction + 2));
			}
			else if (input.leftKey)
			{
				GameState.player3dDirection = MathsUtil.WrapDirection(direction - 2);
			}
			else if (input.rightKey)
			{
				GameState.player3dDirection = MathsUtil.WrapDirection(direction + 2);
			}
		}

		// Direction 0 is +z, 2 is +x; a locked door takes a key
		private void Step(byte direction)
		{
			int x = GameState.player3dX + (direction == 2 ? 1 : direction == 6 ? -1 : 0);
			int z = GameState.player3dZ + (direction == 0 ? 1 : direction == 4 ? -1 : 0);
			short wall = GameState.wall3dTiles[x, z];

			if (wall == 17)
			{
				if (MazeBaseGameState.keys > 0)
				{
					MazeBaseGameState.keys--;
					// The door turns into tile 18 and the geometry is rebuilt to show it; the
					// player stays put on this press.
					GameState.wall3dTiles[x, z] = 18;
					MazeBaseGeometryUtil.Calculate(ref MazeBaseGameState.geometry);
					beeper.BeepAcknowledge();
				}
				else
				{
					beeper.BeepError();
					ProgramUtil.Message(ProgramState.language.GetText("mazeBaseLocked"));
				}
			}
			else if (MiniGameUtil.WallIsPassable(wall))
			{
				GameState.player3dX = x;
				GameState.player3dZ = z;
			}
		}

		// Baddies near the player step one tile toward them along open corridors (not through doors or tubes)
		private void MoveBaddies()
		{
			foreach (Entity3D entity in GameState.entities3d)
			{
				if (entity == null || entity.type != 1)
				{
					continue;
				}

				int dx = GameState.player3dX - entity.tileX, dz = GameState.player3dZ - entity.tileZ;
				if (Math.Abs(dx) + Math.Abs(dz) > MazeBaseConstant.BADDIE_RANGE)
				{
					continue;
				}

				// The longer axis is tried first, then the other: with dx 3 and dz −1 the baddie
				// tries x+1, then z−1. A baddie already on the player's tile has two zero steps
				// and stays.
				bool xFirst = Math.Abs(dx) >= Math.Abs(dz);
				if (!StepBaddie(entity, xFirst ? Math.Sign(dx) : 0, xFirst ? 0 : Math.Sign(dz)))
				{
					StepBaddie(entity, xFirst ? 0 : Math.Sign(dx), xFirst ? Math.Sign(dz) : 0);
				}
			}
		}

		private static bool StepBaddie(Entity3D entity, int dx, int dz)
		{
			short wall = GameState.wall3dTiles[entity.tileX + dx, entity.tileZ + dz];
			// Any wall value other than 0 blocks a baddie, including doors and tubes.
			if (dx == 0 && dz == 0 || wall != 0)
			{
				return false;
			}

			entity.tileX += dx;
			entity.tileZ += dz;
			// Geometry nodes are in half-tile units, hence the factor of 2; the baddie's node is
			// moved in place without rebuilding the geometry.
			MazeBaseGameState.geometry.nodes[entity.node].x = entity.tileX * 2f;
			MazeBaseGameState.geometry.nodes[entity.node].z = entity.tileZ * 2f;
			return true;
		}

		// A baddie on the player's tile hurts at once; pick-ups and the goal count once the camera has arrived
		private void CheckTile(bool atRest)
		{
			bool changed = false;

			for (int i = 0; i < GameState.entities3d.Length; i++)
			{
				Entity3D entity = GameState.entities3d[i];
				// A baddie counts even while the camera is moving; the other types wait until
				// atRest.
				if (entity == null || entity.tileX != GameState.player3dX || entity.tileZ != GameState.player3dZ || entity.type != 1 && !atRest)
				{
					continue;
				}

				switch (entity.type)
				{
					case 0:
						MazeBaseGameState.points++;
						MazeBaseGameState.score++;
						break;
					case 1:
						MazeBaseGameState.health--;
						MazeBaseGameState.vignetteTicks = MazeBaseConstant.HIT_TICKS;
						break;
					case 2:
						MazeBaseGameState.keys++;
						break;
					case 3:
						MazeBaseGameState.health = Math.Min(MazeBaseGameState.health + 1, MazeBaseConstant.MAX_HEALTH);
						break;
				}

				if (entity.type == 1)
				{
					beeper.BeepError();
				}
				else
				{
					beeper.BeepAcknowledge();
				}

				// Each entity is removed once it has been used, so a baddie hits only once. The
				// geometry is rebuilt once after the loop.
				GameState.entities3d[i] = null;
				changed = true;
			}

			if (changed)
			{
				MazeBaseGeometryUtil.Calculate(ref MazeBaseGameState.geometry);
			}

			// Death is checked before the goal, so losing takes priority over finishing a level on
			// the same frame.
			if (MazeBaseGameState.health <= 0)
			{
				MazeBaseGameState.state = 2;
			}
			else if (atRest && GameState.wall3dTiles[GameState.player3dX, GameState.player3dZ] == 16)
			{
				// The warning is given on every frame the player rests on the goal without enough
				// points.
				if (MazeBaseGameState.points < MazeBaseConstant.POINTS_PER_LEVEL[MazeBaseGameState.level])
				{
					ProgramUtil.Message(ProgramState.language.GetText("mazeBaseFindPoints"));
				}
				else if (++MazeBaseGameState.level >= MazeBaseConstant.LEVELS)
				{
					beeper.BeepMessage();
					MazeBaseGameState.state = 3;
				}
				else
				{
					beeper.BeepMessage();
					MazeBaseGameState.points = 0;
					MazeBaseGenerationUtil.CreateNewMap();
				}
			}
		}
	}
}
