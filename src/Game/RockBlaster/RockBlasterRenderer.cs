using System;

namespace Game.RockBlaster
{
	/* The Rock Blaster view: rocks and ship as lines, shots as pixels on Graphics3D's half-block canvas, and the score
	 */
	class RockBlasterRenderer
	{
		public void Draw()
		{
			Graphics3D.ClearBuffers();

			foreach (SpaceObject rock in RockBlasterGameState.rocks)
			{
				// Ten corners, each pulled in a little by a bit of the rock's seed
				double radius = rock.size * RockBlasterConstant.ROCK_RADIUS;
				for (int i = 0; i < 10; i++)
				{
					DrawEdge(7, rock, radius * (1 - 0.25 * (rock.seed >> i & 1)), i * 36, radius * (1 - 0.25 * (rock.seed >> (i + 1) % 10 & 1)), i * 36 + 36);
				}
			}

			SpaceObject ship = RockBlasterGameState.ship;
			short shipColour = RockBlasterGameState.state == 1 && ProgramState.flash ? (short) 12 : (short) 11;
			DrawEdge(shipColour, ship, RockBlasterConstant.SHIP_RADIUS * 1.5, ship.angle, RockBlasterConstant.SHIP_RADIUS, ship.angle + 140);
			DrawEdge(shipColour, ship, RockBlasterConstant.SHIP_RADIUS, ship.angle + 140, RockBlasterConstant.SHIP_RADIUS, ship.angle + 220);
			DrawEdge(shipColour, ship, RockBlasterConstant.SHIP_RADIUS, ship.angle + 220, RockBlasterConstant.SHIP_RADIUS * 1.5, ship.angle);

			foreach (SpaceObject shot in RockBlasterGameState.shots)
			{
				Graphics3D.SetPixel(14, (int) shot.x, (int) (shot.y / 2));
			}

			Graphics3D.DrawScreenBuffer(ProgramState.renderMode3d);

			UiDrawUtil.DrawButton(ProgramState.language.GetText("rockBlasterHud", RockBlasterGameState.score, RockBlasterGameState.wave), ProgramState.neutralInterfaceColour, 2, 1);
			UiDrawUtil.DrawButton(ProgramState.language.GetText("rockBlasterHelp"), ProgramState.neutralInterfaceColour, 2, ProgramState.screenHeight - 2);

			if (RockBlasterGameState.state == 1)
			{
				UiDrawUtil.DrawMultilineButton(ProgramState.language.GetText("rockBlasterGameOver", RockBlasterGameState.score), ProgramState.actionInterfaceColour,
					ProgramState.midScreenX - 24, ProgramState.midScreenY - 2, 0);
			}
		}

		// A line between two points given by distance and angle from the thing's centre, at half height on the canvas
		private static void DrawEdge(short colour, SpaceObject thing, double radiusA, double angleA, double radiusB, double angleB)
		{
			Graphics3D.DrawLine(colour,
				(int) (thing.x + Math.Sin(angleA * Constant.DEGS_TO_RADS) * radiusA), (int) ((thing.y - Math.Cos(angleA * Constant.DEGS_TO_RADS) * radiusA) / 2),
				(int) (thing.x + Math.Sin(angleB * Constant.DEGS_TO_RADS) * radiusB), (int) ((thing.y - Math.Cos(angleB * Constant.DEGS_TO_RADS) * radiusB) / 2));
		}
	}
}
