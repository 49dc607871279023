/*
 * The table is drawn in a rounded box with the title first. Once a deal has put cards in the bar's
 * hand, both hands follow with their totals, then the result if there is one. While it is the
 * player's turn (state 1), the bar's total reads ? and the help line shows the play keys instead
 * of the deal keys.
 */
namespace Game.Spacejack
{
	/* The Spacejack view: the bar's hand (its second card face down during the player's turn), the player's hand, totals and result
	 */
	class SpacejackRenderer
	{
		private static readonly string[] RANKS = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
		private const string SUITS = "♠♥♦♣";

		public void Draw()
		{
			Language language = ProgramState.language;
			bool hidden = SpacejackGameState.state == 1;
			// The table is anchored 30 cells left of centre, and its box spans from 4 cells left
			// of that anchor to 64 cells right of it.
			int x = ProgramState.midScreenX - 30;

			Graphics2D.DrawRoundedBox(2, x - 4, 4, x + 64, 50);
			Graphics2D.DrawCentreText(language.GetText("sdarsSpacejack"), ProgramState.midScreenX, 6);

			string barTotal = hidden ? "?" : MiniGameUtil.GetSpacejackTotal(SpacejackGameState.barHand).ToString();
			if (SpacejackGameState.barHand.Count > 0)
			{
				Graphics2D.DrawText(language.GetText("spacejackBar", barTotal), x, 10);
				DrawHand(SpacejackGameState.barHand, hidden, x, 12);
				Graphics2D.DrawText(language.GetText("spacejackYou", MiniGameUtil.GetSpacejackTotal(SpacejackGameState.playerHand)), x, 28);
				DrawHand(SpacejackGameState.playerHand, false, x, 30);
			}

			if (SpacejackGameState.result != null)
			{
				UiDrawUtil.DrawButton(language.GetText(SpacejackGameState.result), ProgramState.actionInterfaceColour, x, 42, 2);
			}

			UiDrawUtil.DrawButton(language.GetText(hidden ? "spacejackHelpPlay" : "spacejackHelpDeal"), ProgramState.neutralInterfaceColour, x, 47);
		}

		// Cards as white boxes with the rank and suit; hearts and diamonds red
		private static void DrawHand(global::System.Collections.Generic.List<int> hand, bool secondHidden, int x, int y)
		{
			for (int i = 0; i < hand.Count; i++)
			{
				// Each card takes 9 cells, an 8-cell box and a gap, so the fifth card starts at x
				// + 36.
				int left = x + i * 9;
				if (i == 1 && secondHidden)
				{
					Graphics2D.DrawRoundedBox(1, left, y, left + 7, y + 7);
					continue;
				}
				int card = hand[i];
				// The suit index is card / 13, so cards 13 to 38 fall in suits 1 and 2 and get
				// colour 12.
				short colour = card / 13 == 1 || card / 13 == 2 ? (short) 12 : (short) 0;
				Graphics2D.DrawRoundedBox(15, left, y, left + 7, y + 7);
				Graphics2D.DrawColouredText(RANKS[card % 13], colour, left + 1, y + 1);
				Graphics2D.DrawColouredText(SUITS[card / 13].ToString(), colour, left + 4, y + 4);
			}
		}
	}
}
