/*
 * Draws the administration screen in one of two states. An unpaid fine replaces the whole bounty
 * board with a payment box, and only when the fine is zero is the board listed. The board
 * highlights GameState.selectedShip and shows that ship's portrait, or animated static until
 * GameState.transmissionStaticUpdate passes. Both states end with the menus and the transmissions
 * overlay.
 */
using System.Collections.Generic;

namespace Game
{
	/* The administration (room 12): the fine to pay, or the bounty board with the chosen wanted ship's portrait
	 */
	class AdministrationRenderer
	{
		/// <summary>
		/// Shaded block characters, picked at random per cell to draw the static noise.
		/// </summary>
		private static readonly string STATIC = "░▒▓█▓▒░";

		private readonly global::System.Random random = new global::System.Random();

		public void Draw()
		{
			if (ProgramState.showUi)
			{
				// A fine above zero takes precedence, so the bounty board stays hidden until it is
				// paid.
				if (GameState.fine > 0)
				{
					DrawFine(ProgramState.midScreenX - 20, ProgramState.midScreenY - 6);
				}
				else
				{
					DrawBounties(ProgramState.midScreenX - 35, ProgramState.midScreenY - 10);
				}
				UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
			}
		}

		private void DrawFine(int x, int y)
		{
			Language language = ProgramState.language;
			Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x, y, x + 39, y + 7);
			Graphics2D.DrawText(language.GetText("sdarsAdministration"), x + 2, y + 1);
			Graphics2D.DrawText(language.GetText("fineDue", GameState.fine), x + 2, y + 3);
			Graphics2D.DrawText(language.GetText("chitsHeld", GameState.chits), x + 2, y + 4);
			Graphics2D.DrawText(language.GetText("bankBalance", GameState.bankChits), x + 2, y + 5);
			SdarsDrawUtil.DrawMenu(Sdars.ADMINISTRATION_FINE_MENU, 0, ProgramState.screenHeight, false, false, false);
		}

		private void DrawBounties(int x, int y)
		{
			Language language = ProgramState.language;
			List<Ship> ships = GameState.transientBountyShips;
			// A null list counts as no bounties.
			int count = ships == null ? 0 : ships.Count;
			// At least one row is kept, so the box still has room for the "no bounties" line.
			int rows = count > 0 ? count : 1;
			// The box height covers the title, the list rows and the reward row: with 3 ships the
			// box spans y to y+6, names sit on y+2 to y+4 and the reward on y+5.
			Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x, y, x + 69, y + rows + 3);
			Graphics2D.DrawBox(0, x + 1, y + 2, x + 68, y + rows + 1);
			Graphics2D.DrawText(language.GetText("bountyBoard"), x + 2, y + 1);
			if (count == 0)
			{
				Graphics2D.DrawText(language.GetText("noBounties"), x + 3, y + 2);
			}
			for (int i = 0; i < count; i++)
			{
				if (i == GameState.selectedShip)
				{
					Graphics2D.DrawBox(ProgramState.actionInterfaceColour, x + 1, y + 2 + i, x + 68, y + 2 + i);
				}
				Graphics2D.DrawText(ships[i].name, x + 3, y + 2 + i);
			}
			Graphics2D.DrawText(language.GetText("bountyReward", 5000, InventoryUtil.GetAmount(Constant.BOUNTY_COMPLETE_TOKEN)), x + 2, y + rows + 2);
			// The portrait panel is drawn only when the selection points at a listed ship.
			if (count > 0 && GameState.selectedShip >= 0 && GameState.selectedShip < count)
			{
				Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x + 71, y, x + 81, y + 5);
				// Before transmissionStaticUpdate the 7x3 portrait area is filled with fresh
				// random static each frame.
				if (ProgramUtil.GetMillis() < GameState.transmissionStaticUpdate)
				{
					for (int j = 0; j < 3; j++)
					{
						for (int i = 0; i < 7; i++)
						{
							Graphics2D.DrawCharacter(8, STATIC[random.Next(STATIC.Length)], x + 73 + i, y + 1 + j);
						}
					}
				}
				else
				{
					ImageDrawUtil.DrawCharacterFrame(CrewUtil.GetPortraitFrame(ships[GameState.selectedShip].species), x + 73, y + 1);
				}
			}
			SdarsDrawUtil.DrawMenu(Sdars.ADMINISTRATION_BOUNTIES_MENU, 0, ProgramState.screenHeight, false, false, false);
			SdarsDrawUtil.DrawMenu(Sdars.VERTICAL_MENU, 0, ProgramState.screenHeight - 3, false, false, false);
			SdarsDrawUtil.DrawMenu(Sdars.SHOP_CONTEXT_MENU, ProgramState.screenWidth - 1, ProgramState.screenHeight, false, true, false);
		}
	}
}
