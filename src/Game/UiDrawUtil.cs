/*
 * Draws interface pieces in character cells through Graphics2D: buttons and panels, framed
 * windows, status lights, a spinner, a countdown, the log and transmissions tabs with their panel,
 * and the shop. Nothing is kept between calls; anything that changes over time is read from
 * GameState, ProgramState and the clock as each piece draws. DrawPanel underlies the buttons and
 * paints half-block caps just outside its rectangle, so a one-row button covers three rows.
 */
using System;
using System.Collections.Generic;

namespace Game
{
	static class UiDrawUtil
	{
		/// <summary>
		/// Eight (x, y) offsets in drawing order, with x from 0 to 4 and y from 0 to 2.
		/// </summary>
		private static readonly int[,] SPINNER = { { 1, 0 }, { 2, 0 }, { 3, 0 }, { 4, 1 }, { 3, 2 }, { 2, 2 }, { 1, 2 }, { 0, 1 } };

		// A one-row panel with half-block caps; the style sets the padding (2: wide, others: narrow)
		public static void DrawButton(string text, short colour, int x, int y, int style = 0, char highlight = '\0')
		{
			int padding = style == 2 ? 3 : 1;
			// Text "OK" in style 2 gets padding 3 and width 8, and starts at x + 3.
			int width = text.Length + padding * 2;
			DrawPanel(colour, x, y, x + width - 1, y);
			if (highlight == '\0')
			{
				Graphics2D.DrawText(text, x + padding, y);
			}
			else
			{
				Graphics2D.DrawText(text, x + padding, y, highlight);
			}
		}

		// A panel holding the text split on <br/>; the top row is left for a title drawn by the caller
		public static void DrawMultilineButton(string text, short colour, int x, int y, int style)
		{
			DrawMultilineButton(text, colour, colour, x, y, style);
		}

		public static void DrawMultilineButton(string text, short colour, short innerColour, int x, int y, int style)
		{
			string[] lines = text.Split("<br/>");
			int width = 0;
			foreach (string line in lines)
			{
				width = Math.Max(width, line.Length);
			}
			// Two cells on each side: lines "abc" and "de" give width 7, a panel from x to x + 6
			// over rows y to y + 2, and text on rows y + 1 and y + 2.
			width += 4;
			DrawPanel(colour, x, y, x + width - 1, y + lines.Length);
			// The inner box is inset one cell and drawn only when its colour differs from the
			// frame's.
			if (innerColour != colour)
			{
				Graphics2D.DrawBox(innerColour, x + 1, y + 1, x + width - 2, y + lines.Length);
			}
			for (int i = 0; i < lines.Length; i++)
			{
				Graphics2D.DrawText(lines[i], x + 2, y + 1 + i);
			}
		}

		// A cosmos card, 61 wide and 5 high
		public static void DrawCosmosInfo(string name, string version, string date, bool doggos, int x, int y, bool highlighted)
		{
			short colour = highlighted ? ProgramState.actionInterfaceColour : (short) 8;
			Graphics2D.DrawRoundedBox(colour, x, y, x + 60, y + 4);
			Graphics2D.DrawText(name, x + 2, y + 1);
			Graphics2D.DrawRightText(version, x + 58, y + 1);
			Graphics2D.DrawText(date, x + 2, y + 3);
			Graphics2D.DrawRightText(ProgramState.language.GetText(doggos ? "doggos" : "cattos"), x + 58, y + 3);
		}

		// A main-bar button 24 cells wide with the key letter in highlightColour; grey when disabled
		public static void DrawMenuButton(short colour, short highlightColour, string text, char key, int x, int y, bool enabled)
		{
			short back = enabled ? colour : (short) 8;
			DrawPanel(back, x + 1, y, x + 22, y);
			// Case-insensitive search; when the key is not in the text, it is put in front in
			// upper case so that index 0 points at it.
			int index = text.IndexOf(key.ToString(), StringComparison.OrdinalIgnoreCase);
			if (index < 0)
			{
				text = char.ToUpperInvariant(key) + " " + text;
				index = 0;
			}
			// Centred on x + 12, the middle of the panel from x + 1 to x + 22: a 10-character text
			// starts at x + 7.
			int left = x + 12 - text.Length / 2;
			Graphics2D.DrawText(text, left, y);
			if (enabled)
			{
				Graphics2D.DrawCharacter(highlightColour, text[index], left + index, y);
			}
		}

		// A framed window growing from its centre with GameState.windowScale; the title shows once fully open
		public static void DrawWindow(string title, short colour, int x1, int y1, int x2, int y2)
		{
			float scale = Math.Clamp(GameState.windowScale, 0f, 1f);
			int midX = (x1 + x2) / 2, midY = (y1 + y2) / 2;
			// Each side shrinks toward the middle: x1 0, x2 20 and scale 0.5 give a middle of 10
			// and edges at 5 and 15.
			int left = midX - (int) ((midX - x1) * scale), right = midX + (int) ((x2 - midX) * scale);
			int top = midY - (int) ((midY - y1) * scale), bottom = midY + (int) ((y2 - midY) * scale);
			Graphics2D.DrawRoundedBox(colour, left, top, right, bottom);
			// The interior is cleared only when the box is wider than 3 cells and taller than 1.
			if (right - left > 3 && bottom - top > 1)
			{
				Graphics2D.DrawBox(0, left + 1, top + 1, right - 1, bottom - 1);
			}
			if (scale > 0.9f)
			{
				Graphics2D.DrawText(" " + title + " ", left + 2, top);
			}
		}

		public static void DrawTrafficLight(bool on, int x, int y)
		{
			Graphics2D.DrawCharacter(on ? (short) 10 : (short) 12, '●', x, y);
		}

		public static void DrawTrafficLight(byte level, int x, int y)
		{
			Graphics2D.DrawCharacter(level == 0 ? (short) 12 : level == 1 ? (short) 14 : (short) 10, '●', x, y);
		}

		// A dot running round a 5 × 3 ring
		public static void DrawLoadingSpinner(int x, int y)
		{
			// Advances one step every 100 ms and wraps after the eight positions.
			int step = (int) (ProgramUtil.GetMillis() / 100 % SPINNER.GetLength(0));
			for (int i = 0; i < SPINNER.GetLength(0); i++)
			{
				Graphics2D.DrawCharacter(i == step ? (short) 15 : (short) 8, '•', x + SPINNER[i, 0], y + SPINNER[i, 1]);
			}
		}

		// A small tag for a language code
		public static void DrawFlag(string languageCode, int x, int y)
		{
			Graphics2D.DrawBox(1, x, y, x + languageCode.Length + 1, y + 2);
			Graphics2D.DrawText(languageCode.ToUpperInvariant(), x + 1, y + 1);
		}

		// The self-destruct countdown
		public static void DrawCountdownClock(int x, int y)
		{
			Graphics2D.DrawRoundedBox(4, x, y, x + 12, y + 2);
			Graphics2D.DrawCentreText(GameState.destructionCountdown.ToString(), x + 6, y + 1);
		}

		// The log and transmissions tabs at (x, y) (the transmissions tab blinks while the newest is unseen), and the open panel below them
		public static void DrawTransmissions(int x, int y)
		{
			string log = "` " + ProgramState.language.GetText("sdarsLog");
			// DrawButton makes the tab log.Length + 2 wide, so starting at x - log.Length - 3 ends
			// it at x - 2; the transmissions tab starts at x + 1.
			DrawButton(log, GameState.captainsLogOpen ? ProgramState.actionInterfaceColour : (short) 8, x - log.Length - 3, y + 1);
			DrawButton("R " + ProgramState.language.GetText("sdarsTransmissions") + " (" + GameState.transmissions.Count + ")",
				GameState.transmissionsOpen ? ProgramState.actionInterfaceColour : GameState.flashTransmission ? (short) 8 : (short) 4, x + 1, y + 1);
			int left = x - 34, right = x + 46, top = y + 3;
			if (GameState.captainsLogOpen)
			{
				Graphics2D.DrawRoundedBox(8, left, top, right, top + 13);
				Graphics2D.DrawText(ProgramState.language.GetText("sdarsLog"), left + 2, top + 1);
				List<string> lines = GameState.captainsLog;
				for (int i = Math.Max(0, lines.Count - 10); i < lines.Count; i++)
					Graphics2D.DrawText(lines[i], left + 2, top + 12 - lines.Count + i);
			}
			else if (GameState.transmissionsOpen && GameState.transmissions.Count > 0)
			{
				// Clamped so that an index left from a longer log still names a transmission.
				int index = Math.Clamp(GameState.transmissionIndex, 0, GameState.transmissions.Count - 1);
				Transmission transmission = GameState.transmissions[index];
				Graphics2D.DrawRoundedBox(8, left, top, right, top + 13);
				// The sender's system name is shown only when the index falls inside
				// GameState.systems; otherwise it is blank.
				string from = transmission.systemIndex > -1 && GameState.systems != null && transmission.systemIndex < GameState.systems.Length ? GameState.systems[transmission.systemIndex].name : "";
				Graphics2D.DrawText((index + 1) + "/" + GameState.transmissions.Count + "  " + from, left + 2, top + 1);
				Graphics2D.DrawRightText("Ctrl ▲▼", right - 2, top + 1);
				int row = top + 3;
				foreach (string line in transmission.text.Split("<br/>"))
					for (string rest = line; rest.Length > 0 && row < top + 13; row++)
					{
						// Wraps at 76 columns, cutting at the last space at or before that column;
						// with no such space (cut -1 or 0), it cuts hard at 76. Rows run on across
						// <br/> lines and stop after top + 12, dropping what does not fit.
						int cut = rest.Length <= right - left - 4 ? rest.Length : rest.LastIndexOf(' ', right - left - 4);
						if (cut <= 0)
							cut = right - left - 4;
						Graphics2D.DrawText(rest.Substring(0, cut).Trim(), left + 2, row);
						rest = rest.Substring(cut).TrimStart();
					}
				// For Constant.STATIC_LENGTH milliseconds after TransmissionUtil.Send, each frame
				// scatters 60 random ░ over the panel's interior.
				if (ProgramUtil.GetMillis() < GameState.transmissionStaticUpdate)
					for (int i = 0; i < 60; i++)
						Graphics2D.DrawCharacter(8, '░', left + 1 + Random.Shared.Next(right - left - 1), top + 2 + Random.Shared.Next(11));
			}
		}

		// The shop window, 70 wide: a row per item (name, buy and sell prices, amount held), the chosen row highlighted, the chits
		public static void DrawShop(string title, int x, int y)
		{
			ShopItem[] menu = GameState.currentMenu;
			if (menu == null)
			{
				return;
			}
			Language language = ProgramState.language;
			// Height is menu.Length + 4: the title row, item rows from y + 2, and the chits on row
			// y + menu.Length + 2.
			Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x, y, x + 69, y + menu.Length + 3);
			Graphics2D.DrawBox(0, x + 1, y + 2, x + 68, y + menu.Length + 1);
			Graphics2D.DrawText(title, x + 2, y + 1);
			Graphics2D.DrawRightText(language.GetText("sdarsBuy"), x + 46, y + 1);
			Graphics2D.DrawRightText(language.GetText("sdarsSell"), x + 56, y + 1);
			Graphics2D.DrawRightText(language.GetText("held"), x + 66, y + 1);
			for (int i = 0; i < menu.Length; i++)
			{
				int row = y + 2 + i;
				if (i == GameState.menuChoice)
				{
					Graphics2D.DrawBox(ProgramState.actionInterfaceColour, x + 1, row, x + 68, row);
				}
				Graphics2D.DrawText(language.GetTileName(menu[i].ItemId), x + 3, row);
				Graphics2D.DrawRightText(menu[i].BuyPrice < 0 ? "-" : menu[i].BuyPrice.ToString(), x + 46, row);
				Graphics2D.DrawRightText(menu[i].SellPrice < 0 ? "-" : menu[i].SellPrice.ToString(), x + 56, row);
				Graphics2D.DrawRightText(InventoryUtil.GetAmount((byte) menu[i].ItemId).ToString(), x + 66, row);
			}
			Graphics2D.DrawText(language.GetText("chitsHeld", GameState.chits), x + 2, y + menu.Length + 2);
		}

		// A filled one-colour panel with ▄ above and ▀ below
		private static void DrawPanel(short colour, int x1, int y1, int x2, int y2)
		{
			Graphics2D.DrawBox(colour, x1, y1, x2, y2);
			for (int i = x1; i <= x2; i++)
			{
				// Caps go on the rows outside the rectangle, y1 - 1 and y2 + 1, across its full
				// width.
				Graphics2D.DrawCharacter(colour, '▄', i, y1 - 1);
				Graphics2D.DrawCharacter(colour, '▀', i, y2 + 1);
			}
		}
	}
}
