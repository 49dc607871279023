namespace Game
{
	/* The walking view: the 3d interior of the ship or station, its menu, the move hint and the conversation box
	 */
	class InteriorRenderer
	{
		// Fog offsets of Graphics3D's dither: walls shorter than about five tiles away fade, and the floor as far
		private const int WALL_FOG_RANGE = -40, FLOOR_FOG_RANGE = 32;

		public void Draw()
		{
			if (GameState.spaceStationMap == null)
			{
				return;
			}
			Graphics3D.Render3D(GameState.spaceStationMap, false, WALL_FOG_RANGE, FLOOR_FOG_RANGE);
			if (GameState.conversation != null)
			{
				DrawConversation(GameState.conversation);
				return;
			}
			bool docked = EntityUtil.CanDockAt(PlayerUtil.GetCurrentEntity(PlayerUtil.GetCurrentSystem()));
			SdarsDrawUtil.DrawMenu(docked ? Sdars.INTERIOR_STATION_MENU : Sdars.INTERIOR_SHIP_MENU, ProgramState.screenWidth - 1, ProgramState.screenHeight, false, true, false);
			UiDrawUtil.DrawButton(ProgramState.language.GetText("moveHelp"), ProgramState.actionInterfaceColour, 0, ProgramState.screenHeight - 1);
			UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
		}

		// The speaker's portrait and words in a box at the foot of the view
		private void DrawConversation(Transmission conversation)
		{
			int x1 = ProgramState.midScreenX - 40, x2 = ProgramState.midScreenX + 40, y1 = ProgramState.screenHeight - 9, y2 = ProgramState.screenHeight - 2;
			Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x1, y1, x2, y2);
			Graphics2D.DrawBox(0, x1 + 1, y1 + 1, x2 - 1, y2 - 1);
			ImageDrawUtil.DrawCharacterFrame(conversation.frame, x1 + 2, y1 + 2);
			string text = conversation.text ?? "";
			for (int line = 0; line < 4 && text.Length > 0; line++)
			{
				int cut = text.Length <= 66 ? text.Length : text.LastIndexOf(' ', 66) > 0 ? text.LastIndexOf(' ', 66) : 66;
				Graphics2D.DrawText(text.Substring(0, cut), x1 + 11, y1 + 2 + line);
				text = text.Substring(cut).TrimStart();
			}
			Graphics2D.DrawRightText(ProgramState.language.GetText("conversationEnd"), x2 - 2, y2 - 1);
		}
	}
}
