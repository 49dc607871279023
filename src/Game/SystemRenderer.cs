/*
 * Draws the star system view from GameState each frame. Every world position passes through
 * ScreenX and ScreenY with the pan offset, so the origin, where the sun sits, is at mid screen
 * unless panning. Orbit rings are drawn first so the bodies, names and target brackets cover them;
 * then the ship, the panning crosshair and the info box follow, and the menus and transmissions
 * only when the UI is shown.
 */
using System;

namespace Game
{
	/* The star system (zoom 100): the sun, the bodies on their orbits with their names, the target, the ship, flags and the menus
	 */
	class SystemRenderer
	{
		/// <summary>
		/// Eight headings, while shipDirection counts twelve.
		/// </summary>
		private static readonly char[] SHIP = { '↑', '↗', '→', '↘', '↓', '↙', '←', '↖' };

		public void Draw()
		{
			System system = PlayerUtil.GetCurrentSystem();
			int viewX = GameState.viewPanOffsetX, viewZ = GameState.viewPanOffsetZ;
			SpaceDrawUtil.DrawBackground(system, null, SystemUtil.HasSun(system));
			int sunX = ScreenX(0, viewX), sunY = ScreenY(0, viewZ);
			if (system.type == 3)
				Graphics2D.DrawCharacter(13, '@', sunX, sunY);
			else if (SystemUtil.HasSun(system))
				SpaceDrawUtil.DrawFilledCircle(CosmosRenderer.GetStarColour(system), sunX, sunY, 2);
			Entity target = null;
			for (int i = 0; i < system.entities.Length; i++)
			{
				Entity entity = system.entities[i];
				if (entity == null)
					continue;
				// Sixty dots a ring, using the same sine and cosine as System.Tick, so each body
				// sits on its ring.
				for (int angle = 0; angle < 360; angle += 6)
					Graphics2D.DrawCharacter(8, '·', ScreenX((int) (entity.distance * Math.Sin(angle * Math.PI / 180)), viewX), ScreenY((int) (entity.distance * Math.Cos(angle * Math.PI / 180)), viewZ));
			}
			for (int i = 0; i < system.entities.Length; i++)
			{
				Entity entity = system.entities[i];
				if (entity == null)
					continue;
				int x = ScreenX(entity.x, viewX), y = ScreenY(entity.z, viewZ);
				bool targeted = i == GameState.targetEntity;
				if (targeted)
					target = entity;
				Graphics2D.DrawCharacter(SpaceDrawUtil.GetEntityColour(entity), GetEntityCharacter(entity), x, y);
				Graphics2D.DrawColouredText((entity.flagged ? "⚑ " : "") + entity.name, targeted ? ProgramState.actionInterfaceColour : (short) 7, x + 2, y);
				if (targeted)
				{
					Graphics2D.DrawCharacter(ProgramState.actionInterfaceColour, '[', x - 1, y);
					Graphics2D.DrawCharacter(ProgramState.actionInterfaceColour, ']', x + 1, y);
				}
			}
			// Twelfths become eighths: 3 gives 90 / 45 = 2 '→', 1 gives 0.67 rounded to '↗', 11
			// gives 7.33 rounded to '↖'. When arrived, the ship is lifted a row off the body's
			// character.
			Graphics2D.DrawCharacter(10, SHIP[(int) Math.Round(GameState.shipDirection * 30 / 45.0) % 8], ScreenX(GameState.systemPosX, viewX), ScreenY(GameState.systemPosZ, viewZ) - (GameState.bodyAvailable ? 1 : 0));
			if (GameState.panningView)
			{
				// The brackets mark the point ProcessPanning measures distances from.
				Graphics2D.DrawCharacter(15, '[', ProgramState.midScreenX - 1, ProgramState.midScreenY);
				Graphics2D.DrawCharacter(15, ']', ProgramState.midScreenX + 1, ProgramState.midScreenY);
			}
			Graphics2D.DrawBox(0, 0, 1, 30, 3);

			Entity current = PlayerUtil.GetCurrentEntity(system);
			Graphics2D.DrawText(system.name, 2, 1);
			if (current != null)
				Graphics2D.DrawText((GameState.bodyAvailable ? "@ " : "→ ") + current.name, 2, 2);
			if (target != null)
				Graphics2D.DrawColouredText("> " + target.name, ProgramState.actionInterfaceColour, 2, 3);
			// Hiding the UI drops only the menus and transmissions; the info box stays.
			if (!ProgramState.showUi)
				return;
			SdarsDrawUtil.DrawMenu(Sdars.EXTERIOR_GENERAL_MENU, 1, ProgramState.screenHeight - 2, Sdars.SMALL, Sdars.LEFT, Sdars.BOTTOM);
			SdarsDrawUtil.DrawMenu(GameState.panningView ? Sdars.SYSTEM_PANNING_CONTEXT_MENU : Sdars.SYSTEM_NOT_PANNING_CONTEXT_MENU,
				ProgramState.screenWidth - 2, ProgramState.screenHeight - 2, Sdars.SMALL, Sdars.RIGHT, Sdars.BOTTOM);
			UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
		}

		// Orbits up to about 200 units fit the screen: 0.3 cell a unit across, 0.15 down
		private static int ScreenX(int x, int viewX)
		{
			// A body at x 100 and z 100 with no pan lands 30 cells right and 15 rows down from mid
			// screen.
			return ProgramState.midScreenX + (int) Math.Round((x - viewX) * 0.3);
		}

		private static int ScreenY(int z, int viewZ)
		{
			return ProgramState.midScreenY + (int) Math.Round((z - viewZ) * 0.15);
		}

		private static char GetEntityCharacter(Entity entity)
		{
			switch (entity.type)
			{
				case EntityType.RocksType: return ':';
				case EntityType.MoonType: return 'o';
				case EntityType.PlanetType: return 'O';
				case EntityType.GasGiantType: return 'G';
				case EntityType.StationType: return '#';
				case EntityType.GuttelusType: case EntityType.DrengelusType: return '§';
				case EntityType.CometType: return '*';
				// Types without a case, such as SporeType, show '?'.
				default: return '?';
			}
		}
	}
}
