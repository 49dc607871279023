namespace Game
{
	/* The captain's log: a typing mode that keeps the player's notes; Enter keeps a line, an empty line or Esc closes it
	 */
	class CaptainsLogProcessor
	{
		private Input input;

		public CaptainsLogProcessor(Input input)
		{
			this.input = input;
		}

		public void Process()
		{
			if (!GameState.captainsLogOpen)
			{
				if (!ProgramState.typing && !ProgramState.keyLock && input.gravKey)
				{
					Sdars.lastAction = Sdars.ACTION_LOG;
					GameState.placingSign = GameState.searchingForSystem = GameState.searchingForShip = false;
					GameState.captainsLogOpen = ProgramState.typing = true;
					ProgramState.typedString = "";
				}
				return;
			}
			if (ProgramState.typedString.Length >= 64)
				ProgramState.typedString = ProgramState.typedString.Substring(0, 63);
			if (ProgramState.keyLock || !input.enterKey)
				return;
			string text = ProgramState.typedString.Trim();
			if (text.Length > 0)
				GameState.captainsLog.Add(GameState.cosmosClock + " " + PlayerUtil.GetCurrentSystem().name + ": " + text);
			else
				GameState.captainsLogOpen = ProgramState.typing = false;
			ProgramState.typedString = "";
		}
	}
}
