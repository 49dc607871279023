/*
 * DrawMenu counts the visible rows, places the whole column against its anchor with an optional
 * slide-in, then hands each shown button to DrawButton, which paints its block, its key label and
 * its translated name.
 */
namespace Game
{
	static class SdarsDrawUtil
	{
		// Stacks the menu's buttons from the anchor (x, y): right-aligned when right, growing downward when top
		public static void DrawMenu(SdarsButton[] menu, int x, int y, bool big, bool right, bool top)
		{
			int width = Sdars.GetMenuWidth(menu);
			int height = big ? Sdars.BIG_BUTTON_HEIGHT : Sdars.SMALL_BUTTON_HEIGHT;
			int range = big ? Sdars.BIG_BUTTON_RANGE : Sdars.SMALL_BUTTON_RANGE;
			// Dividers always take a row's space, while hidden buttons take none.
			int total = 0;
			foreach (SdarsButton button in menu)
			{
				if (button.Id == Sdars.DIVIDER || !SdarsButton.IsHidden(button))
				{
					total += range;
				}
			}
			// For the slide-in, a width of 20 after 5 ticks pushes the column 15 cells outward
			// from its resting place, and it closes one cell per tick.
			int offset = ProgramState.uiAnimation && Sdars.ticks < width ? width - Sdars.ticks : 0;
			int left = right ? x - width + 1 + offset : x - offset;
			// A bottom-anchored menu starts total rows above y, so the stack ends at y.
			int row = top ? y : y - total;
			foreach (SdarsButton button in menu)
			{
				if (button.Id != Sdars.DIVIDER && SdarsButton.IsHidden(button))
				{
					continue;
				}
				if (button.Id != Sdars.DIVIDER)
				{
					short colour = SdarsButton.ButtonAvailable(button) ? ProgramState.actionInterfaceColour : (short) 8;
					if (button.Id == Sdars.lastAction)
					{
						colour = Colour.Brighten(colour);
					}
					DrawButton(button, colour, left, row, width, height);
				}
				row += range;
			}
		}

		private static void DrawButton(SdarsButton button, short colour, int x, int y, int width, int height)
		{
			Graphics2D.DrawBox(colour, x, y, x + width - 1, y);
			// Rows below the first are filled with upper half blocks.
			for (int i = 1; i < height; i++)
			{
				Graphics2D.DrawHorizontalLine('▀', colour, -1, x, y + i, x + width - 1);
			}
			string key = SdarsButton.GetKeyLabel(button);
			if (ProgramState.highlightCharacterMode)
			{
				Graphics2D.DrawColouredText(key, 4, x + 1, y);
			}
			else
			{
				for (int i = 0; i < key.Length; i++)
				{
					Graphics2D.DrawCharacter(15, 4, key[i], x + 1 + i, y);
				}
			}
			Graphics2D.DrawText(ProgramState.language.GetText(button.Name), x + 2 + key.Length, y);
		}
	}
}
