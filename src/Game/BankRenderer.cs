namespace Game
{
	/* The bank (room 10): the chits held and banked, the amount that a withdrawal or deposit moves, and the bank's menu
	 */
	class BankRenderer
	{
		public void Draw()
		{
			if (ProgramState.showUi)
			{
				Language language = ProgramState.language;
				int x = ProgramState.midScreenX - 20, y = ProgramState.midScreenY - 6;
				Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x, y, x + 39, y + 6);
				Graphics2D.DrawText(language.GetText("sdarsBank"), x + 2, y + 1);
				Graphics2D.DrawText(language.GetText("chitsHeld", GameState.chits), x + 2, y + 3);
				Graphics2D.DrawText(language.GetText("bankBalance", GameState.bankChits), x + 2, y + 4);
				Graphics2D.DrawRightText(language.GetText("bankAmount", GameState.bankTransactionSize), x + 37, y + 1);
				SdarsDrawUtil.DrawMenu(Sdars.BANK_MENU, 0, ProgramState.screenHeight, false, false, false);
				UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
			}
		}
	}
}
