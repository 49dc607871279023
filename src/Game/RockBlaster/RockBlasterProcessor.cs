/*
 * Reads keys on every Process call but moves the world only in Step, at most once per STEP_MILLIS.
 * All game data lives in RockBlasterGameState's static fields, which ResetGame refills through
 * MiniGameUtil. Once the game is over, Process only waits for Space or Enter.
 */
using System;

namespace Game.RockBlaster
{
	/* Room 7: the Rock Blaster arcade game. The ship turns, thrusts and shoots; rocks drift, break when hit, and end
	 * the game when they hit the ship. L and Esc are the interior's
	 */
	class RockBlasterProcessor
	{
		private Input input;
		private Beeper beeper;
		private Random random = new Random();
		private long lastStepTime;

		public RockBlasterProcessor(Input input, Beeper beeper)
		{
			this.input = input;
			this.beeper = beeper;
		}

		public void Process()
		{
			if (RockBlasterGameState.state == 1)
			{
				if (input.spaceKey || input.enterKey)
				{
					beeper.BeepAcknowledge();
					ResetGame();
				}
				return;
			}

			SpaceObject ship = RockBlasterGameState.ship;
			// Turning, thrust and firing act on every call while a key is held, not once per step.
			if (input.leftKey || input.aKey)
			{
				ship.angle -= RockBlasterConstant.TURN;
			}
			if (input.rightKey || input.dKey)
			{
				ship.angle += RockBlasterConstant.TURN;
			}
			if (input.upKey || input.wKey)
			{
				// Angle 0 points towards smaller y. Above MAX_SPEED the velocity is scaled down
				// but keeps its direction, so a speed of 6 becomes 6 × 5/6 = 5.
				ship.vx += Math.Sin(ship.angle * Constant.DEGS_TO_RADS) * RockBlasterConstant.THRUST;
				ship.vy -= Math.Cos(ship.angle * Constant.DEGS_TO_RADS) * RockBlasterConstant.THRUST;
				double speed = Math.Sqrt(ship.vx * ship.vx + ship.vy * ship.vy);
				if (speed > RockBlasterConstant.MAX_SPEED)
				{
					ship.vx *= RockBlasterConstant.MAX_SPEED / speed;
					ship.vy *= RockBlasterConstant.MAX_SPEED / speed;
				}
			}
			if (input.spaceKey && RockBlasterGameState.shots.Count < RockBlasterConstant.MAX_SHOTS)
			{
				double sin = Math.Sin(ship.angle * Constant.DEGS_TO_RADS), cos = Math.Cos(ship.angle * Constant.DEGS_TO_RADS);
				// The shot starts SHIP_RADIUS ahead of the centre, and its velocity is SHOT_SPEED
				// plus the ship's own velocity.
				RockBlasterGameState.shots.Add(new SpaceObject { x = ship.x + sin * RockBlasterConstant.SHIP_RADIUS, y = ship.y - cos * RockBlasterConstant.SHIP_RADIUS,
					vx = ship.vx + sin * RockBlasterConstant.SHOT_SPEED, vy = ship.vy - cos * RockBlasterConstant.SHOT_SPEED, ticks = RockBlasterConstant.SHOT_TICKS });
			}

			long currentMillis = ProgramUtil.GetMillis();
			if (currentMillis >= lastStepTime + RockBlasterConstant.STEP_MILLIS)
			{
				Step();
				// Set to now rather than advanced, so time lost between calls is not caught up.
				// ResetGame's 0 makes the next call step at once.
				lastStepTime = currentMillis;
			}
		}

		public void ResetGame()
		{
			MiniGameUtil.ResetRockBlaster();
			lastStepTime = 0;
		}

		// One fixed time step: a new wave when the rocks are gone, everything moves, shots break rocks, a rock on the ship ends the game
		private void Step()
		{
			SpaceObject ship = RockBlasterGameState.ship;

			// A reset leaves no rocks and wave 0, so the first step brings wave 1 with three
			// size-3 rocks. Each rock is placed at least 80 units (SIZE / 3, Manhattan, not
			// wrapped) from the ship.
			if (RockBlasterGameState.rocks.Count == 0)
			{
				RockBlasterGameState.wave++;
				for (int i = 0; i < 2 + RockBlasterGameState.wave; i++)
				{
					double x, y;
					do
					{
						x = random.Next(RockBlasterConstant.SIZE);
						y = random.Next(RockBlasterConstant.SIZE);
					}
					while (Math.Abs(x - ship.x) + Math.Abs(y - ship.y) < RockBlasterConstant.SIZE / 3);
					AddRock(x, y, 3);
				}
			}

			Move(ship);
			ship.vx *= RockBlasterConstant.DRAG;
			ship.vy *= RockBlasterConstant.DRAG;
			RockBlasterGameState.rocks.ForEach(Move);
			RockBlasterGameState.shots.ForEach(Move);
			// Ticks drop after moving, so a shot lasts SHOT_TICKS steps.
			RockBlasterGameState.shots.RemoveAll(shot => --shot.ticks <= 0);

			// Walking backwards lets RemoveAt drop the current shot without skipping one. A hit
			// scores 30, 20 or 10 for sizes 1, 2 or 3, and splits a larger rock into two of the
			// next size at its spot.
			for (int i = RockBlasterGameState.shots.Count - 1; i >= 0; i--)
			{
				SpaceObject shot = RockBlasterGameState.shots[i];
				SpaceObject rock = RockBlasterGameState.rocks.Find(r => Distance(r, shot) < r.size * RockBlasterConstant.ROCK_RADIUS);
				if (rock != null)
				{
					RockBlasterGameState.shots.RemoveAt(i);
					RockBlasterGameState.rocks.Remove(rock);
					RockBlasterGameState.score += 10 * (4 - rock.size);
					if (rock.size > 1)
					{
						AddRock(rock.x, rock.y, rock.size - 1);
						AddRock(rock.x, rock.y, rock.size - 1);
					}
				}
			}

			if (RockBlasterGameState.rocks.Exists(r => Distance(r, ship) < r.size * RockBlasterConstant.ROCK_RADIUS + RockBlasterConstant.SHIP_RADIUS))
			{
				beeper.BeepError();
				RockBlasterGameState.state = 1;
			}
		}

		// A rock drifting in a random direction, a little faster each wave
		private void AddRock(double x, double y, int size)
		{
			// Speed ranges from 0.4 to 1.4, plus 0.1 per wave.
			double angle = random.NextDouble() * 2 * Math.PI, speed = 0.4 + random.NextDouble() + RockBlasterGameState.wave * 0.1;
			RockBlasterGameState.rocks.Add(new SpaceObject { x = x, y = y, vx = Math.Sin(angle) * speed, vy = Math.Cos(angle) * speed, size = size, seed = random.Next() });
		}

		// Everything wraps around the edges
		private static void Move(SpaceObject thing)
		{
			// C# % keeps the sign, so -1 stays -1 and becomes 239 after adding SIZE and taking %
			// again.
			thing.x = ((thing.x + thing.vx) % RockBlasterConstant.SIZE + RockBlasterConstant.SIZE) % RockBlasterConstant.SIZE;
			thing.y = ((thing.y + thing.vy) % RockBlasterConstant.SIZE + RockBlasterConstant.SIZE) % RockBlasterConstant.SIZE;
		}

		private static double Distance(SpaceObject a, SpaceObject b)
		{
			return Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		}
	}
}
