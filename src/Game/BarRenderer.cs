/*
 * Draws the bar as the shop when no conversation is running; otherwise, when the UI is shown, it
 * draws the patron's portrait and the word-wrapped speech. Below the speech go the option lines:
 * recruit or talk again, an optional job hand-in, and end talk.
 */
namespace Game
{
	/* The bar (room 1): its shop list and menu, or the talk with a patron and the keys it takes
	 */
	class BarRenderer
	{
		private const int TEXT_WIDTH = 76;

		private readonly ShopRenderer shop = new ShopRenderer();

		public void Draw()
		{
			// With no conversation the bar behaves as an ordinary shop with its own context menu.
			if (GameState.conversation == null)
			{
				shop.Draw(ProgramState.language.GetText("sdarsBarShop"), Sdars.BAR_CONTEXT_MENU);
			}
			else if (ProgramState.showUi)
			{
				DrawConversation(ProgramState.midScreenX - 45, ProgramState.midScreenY - 6);
				UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
			}
		}

		private void DrawConversation(int x, int y)
		{
			Language language = ProgramState.language;
			Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x, y, x + 89, y + 11);
			Graphics2D.DrawBox(0, x + 1, y + 1, x + 88, y + 10);
			ImageDrawUtil.DrawCharacterFrame(GameState.conversation.frame, x + 2, y + 2);
			int row = y + 2;
			string line = "";
			// The <br/> breaks turn into spaces, so the text is reflowed. A line is flushed when
			// adding the word would reach TEXT_WIDTH: a 70-character line plus a 6-letter word
			// gives 76 and starts a new row. A single word longer than the width is still printed
			// whole.
			foreach (string word in GameState.conversation.text.Replace("<br/>", " ").Split(' '))
			{
				if (line.Length > 0 && line.Length + word.Length >= TEXT_WIDTH)
				{
					Graphics2D.DrawText(line, x + 11, row++);
					line = "";
				}
				line += (line.Length > 0 ? " " : "") + word;
			}
			Graphics2D.DrawText(line, x + 11, row);
			// The options always start at the fixed row y+7, whatever the length of the speech.
			row = y + 7;
			if (GameState.conversationCanBeRecruited)
			{
				Graphics2D.DrawText(language.GetText("barRecruit", Constant.RECRUIT_ORACOTS[GameState.conversationRecruitPosition]), x + 2, row++);
			}
			else
			{
				Graphics2D.DrawText(language.GetText("barTalkAgain"), x + 2, row++);
			}
			// A jobIndex of -1 means there is no work order to hand in, so that option is left
			// out.
			if (GameState.jobIndex > -1)
			{
				WorkOrder work = Constant.WORK_TYPES[GameState.jobIndex];
				Graphics2D.DrawText(language.GetText("barHandIn", work.Quantity, language.GetTileName(work.Resource)), x + 2, row++);
			}
			Graphics2D.DrawText(language.GetText("barEndTalk"), x + 2, row);
		}
	}
}
