/*
 * Draws the cosmos map centred on the ship's position plus any pan offset. It draws in this order:
 * lanes first, then each star with its flag and name, the wormhole origin, and the ship glyph. The
 * pan cursor and the header box follow. The menus and transmissions appear only while the UI is
 * shown. ScreenX and ScreenY convert cosmos coordinates to cells, halving z.
 */
using System;

namespace Game
{
	/* The cosmos map (zoom 1): the systems around the ship and their lanes, the ship, names, flags and the menus
	 */
	class CosmosRenderer
	{
		private static readonly char[] SHIP = { '▲', '►', '▼', '◄' };

		public void Draw()
		{
			System current = PlayerUtil.GetCurrentSystem();
			int viewX = GameState.cosmosPosX + GameState.viewPanOffsetX, viewZ = GameState.cosmosPosZ + GameState.viewPanOffsetZ;
			// Lanes are drawn before the stars, so stars and names overwrite the dots. Each system
			// draws lanes to its e and s neighbours, and -1 means no neighbour.
			foreach (System system in GameState.systems)
			{
				if (system == null)
					continue;
				foreach (int next in new[] { system.e, system.s })
					if (next > -1 && GameState.systems[next] != null)
						DrawLane(system, GameState.systems[next], viewX, viewZ);
			}
			for (int i = 0; i < GameState.systemCount; i++)
			{
				System system = GameState.systems[i];
				if (system == null)
					continue;
				int x = ScreenX(system.x, viewX), y = ScreenY(system.z, viewZ);
				// A system of type 3 is drawn with '@' instead of '*'.
				Graphics2D.DrawCharacter(GetStarColour(system), system.type == 3 ? '@' : '*', x, y);
				if (system.flagged)
					Graphics2D.DrawCharacter(12, '⚑', x + 1, y);
				// The hovered system uses the action colour, visited systems light grey and
				// unvisited ones dark grey.
				short colour = i == GameState.hoveringSystemIndex ? ProgramState.actionInterfaceColour : system.visited ? (short) 7 : (short) 8;
				Graphics2D.DrawColouredText(system.name, colour, x - system.name.Length / 2, y + 1);
			}
			if (GameState.wormholedFromSystem > -1)
			{
				System from = GameState.systems[GameState.wormholedFromSystem];
				Graphics2D.DrawCharacter(13, '@', ScreenX(from.x, viewX), ScreenY(from.z, viewZ));
			}
			// The glyph follows shipDirection modulo 4. It is lifted one row while systemAvailable
			// holds, so it does not cover the system's star.
			Graphics2D.DrawCharacter(10, SHIP[GameState.shipDirection % 4], ScreenX(GameState.cosmosPosX, viewX), ScreenY(GameState.cosmosPosZ, viewZ) - (GameState.systemAvailable ? 1 : 0));
			if (GameState.panningView)
			{
				Graphics2D.DrawCharacter(15, '[', ProgramState.midScreenX - 1, ProgramState.midScreenY);
				Graphics2D.DrawCharacter(15, ']', ProgramState.midScreenX + 1, ProgramState.midScreenY);
			}
			Graphics2D.DrawBox(0, 0, 1, 30, 3);

			Graphics2D.DrawText(current.name + (current.flagged ? " ⚑" : "") + (GameState.systemAvailable ? "" : " …"), 2, 1);
			Graphics2D.DrawText(ProgramState.language.GetText("petroop") + " " + GameState.petroop + "/" + GameState.maxPetroop, 2, 2);
			if (GameState.hoveringSystemIndex > -1)
				Graphics2D.DrawColouredText("> " + GameState.systems[GameState.hoveringSystemIndex].name + (GameState.systems[GameState.hoveringSystemIndex].flagged ? " ⚑" : ""), ProgramState.actionInterfaceColour, 2, 3);
			// With the UI hidden only the map and header are drawn.
			if (!ProgramState.showUi)
				return;
			SdarsDrawUtil.DrawMenu(Sdars.EXTERIOR_GENERAL_MENU, 1, ProgramState.screenHeight - 2, Sdars.SMALL, Sdars.LEFT, Sdars.BOTTOM);
			SdarsDrawUtil.DrawMenu(GameState.panningView ? Sdars.COSMOS_PANNING_CONTEXT_MENU : Sdars.COSMOS_NOT_PANNING_CONTEXT_MENU,
				ProgramState.screenWidth - 2, ProgramState.screenHeight - 2, Sdars.SMALL, Sdars.RIGHT, Sdars.BOTTOM);
			UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
		}

		// A cosmos unit is a cell across and half a cell down (cells are twice as high as wide)
		private static int ScreenX(int x, int viewX)
		{
			return ProgramState.midScreenX + x - viewX;
		}

		private static int ScreenY(int z, int viewZ)
		{
			// The integer division rounds toward zero, so odd z differences lose half a unit.
			return ProgramState.midScreenY + (z - viewZ) / 2;
		}

		private static void DrawLane(System from, System to, int viewX, int viewZ)
		{
			// Steps is the lane's length in screen cells, the larger of the x gap and half the z
			// gap. Dots go on every second step from 2 to steps-2, keeping both ends clear: with
			// dx 10 and dz 4, steps is 10 and dots land at x offsets 2, 4, 6 and 8.
			int steps = Math.Max(Math.Abs(to.x - from.x), Math.Abs(to.z - from.z) / 2);
			for (int i = 2; i < steps - 1; i += 2)
				Graphics2D.DrawCharacter(8, '·', ScreenX(from.x + (to.x - from.x) * i / steps, viewX), ScreenY(from.z + (to.z - from.z) * i / steps, viewZ));
		}

		// Stars yellow, dim stars brown, wormholes magenta, dark systems grey
		public static short GetStarColour(System system)
		{
			switch (system.type)
			{
				case 1: return 8;
				case 3: return 13;
				case 7: return 7;
				case 17: return 6;
				default: return 14;
			}
		}
	}
}
