namespace Game
{
	/* What every game screen shares on top: the headline ticker, the saving badge while an autosave runs, and the doors of a transition
	 */
	class HudRenderer
	{
		public void Draw()
		{
			if (!string.IsNullOrEmpty(GameState.headline))
			{
				string text = GameState.headline + "   ";
				int width = ProgramState.screenWidth, offset = ProgramState.marqueeIndex % text.Length;
				string ticker = "";
				while (ticker.Length < width + offset)
					ticker += text;
				Graphics2D.DrawBox(1, 0, ProgramState.screenHeight - 1, width - 1, ProgramState.screenHeight - 1);
				Graphics2D.DrawText(ticker.Substring(offset, width), 0, ProgramState.screenHeight - 1);
			}
			if (ProgramState.mode == 5 && !WriteUtil.saveThread.IsCompleted)
				UiDrawUtil.DrawButton(ProgramState.language.GetText("saving"), ProgramState.actionInterfaceColour, 1, 1, 4);
			if (ProgramState.transitionStage != 0)
			{
				Graphics2D.DrawBox(ProgramState.wipeColour, 0, 0, ProgramState.screenWidth - 1, ProgramState.transitionDoor - 1);
				Graphics2D.DrawBox(ProgramState.wipeColour, 0, ProgramState.screenHeight - ProgramState.transitionDoor, ProgramState.screenWidth - 1, ProgramState.screenHeight - 1);
			}
		}
	}
}
