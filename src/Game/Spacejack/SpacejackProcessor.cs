namespace Game.Spacejack
{
	/* Room 9: Spacejack, blackjack against the bar. Space or Enter deals, D draws a card, S stands; L and Esc are the interior's
	 */
	class SpacejackProcessor
	{
		private Input input;
		private Beeper beeper;

		public SpacejackProcessor(Input input, Beeper beeper)
		{
			this.input = input;
			this.beeper = beeper;
		}

		public void Process()
		{
			if (SpacejackGameState.state != 1)
			{
				if (input.spaceKey || input.enterKey)
				{
					Deal();
				}
			}
			else if (input.dKey)
			{
				Draw(SpacejackGameState.playerHand);
				int total = MiniGameUtil.GetSpacejackTotal(SpacejackGameState.playerHand);
				if (total > 21)
				{
					Finish("spacejackBust");
				}
				else if (total == 21)
				{
					Stand();
				}
			}
			else if (input.sKey)
			{
				Stand();
			}
		}

		// Two cards each from the deck, shuffled anew when it runs low; 21 at once stands by itself
		private void Deal()
		{
			beeper.BeepAcknowledge();
			if (SpacejackGameState.deck.Count < 15)
			{
				MiniGameUtil.ResetSpacejack();
			}
			SpacejackGameState.playerHand.Clear();
			SpacejackGameState.barHand.Clear();
			SpacejackGameState.result = null;
			SpacejackGameState.state = 1;
			for (int i = 0; i < 2; i++)
			{
				Draw(SpacejackGameState.playerHand);
				Draw(SpacejackGameState.barHand);
			}
			if (MiniGameUtil.GetSpacejackTotal(SpacejackGameState.playerHand) == 21)
			{
				Stand();
			}
		}

		// The bar draws to 17 or more, then the higher total without going over 21 wins
		private void Stand()
		{
			while (MiniGameUtil.GetSpacejackTotal(SpacejackGameState.barHand) < 17)
			{
				Draw(SpacejackGameState.barHand);
			}
			int player = MiniGameUtil.GetSpacejackTotal(SpacejackGameState.playerHand), bar = MiniGameUtil.GetSpacejackTotal(SpacejackGameState.barHand);
			Finish(bar > 21 || player > bar ? "spacejackWin" : player == bar ? "spacejackPush" : "spacejackLose");
		}

		private void Finish(string result)
		{
			SpacejackGameState.result = result;
			SpacejackGameState.state = 2;
			if (result == "spacejackWin")
			{
				beeper.BeepMessage();
			}
			else if (result != "spacejackPush")
			{
				beeper.BeepError();
			}
		}

		private static void Draw(global::System.Collections.Generic.List<int> hand)
		{
			hand.Add(SpacejackGameState.deck[0]);
			SpacejackGameState.deck.RemoveAt(0);
		}
	}
}
