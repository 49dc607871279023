/*
 * Draws cutscene 1 as a disc that grows and warms in colour, and any other cutscene as a shrinking
 * disc feeding a line toward an 'E'. The slide's caption and the continue prompt are drawn below.
 */
namespace Game
{
	/* Draws the current cutscene slide: 1 a dark star lit by the device, 2 an energy funnel drawing on its star
	 */
	class CutsceneRenderer
	{
		public void Draw()
		{
			int x = ProgramState.midScreenX, y = ProgramState.midScreenY - 6;
			// Progress runs across all slides, slide times 40 plus frame, out of 120.
			int progress = GameState.cutsceneSlide * CutsceneProcessor.SLIDE_FRAMES + GameState.cutsceneFrame;
			int all = CutsceneProcessor.SLIDES * CutsceneProcessor.SLIDE_FRAMES;
			if (GameState.cutsceneIndex == 1)
			{
				// The radius grows from 2 to 11 at progress 119. The colour steps from grey to red
				// to yellow at progress 40 and 80.
				int radius = 2 + 10 * progress / all;
				DrawDisc(progress < all / 3 ? (short) 8 : progress < 2 * all / 3 ? (short) 12 : (short) 14, x, y, radius);
			}
			else
			{
				// The radius shrinks from 12 to 5 over the cutscene. The line starts just past the
				// disc's edge and alternates its character with the flash.
				int radius = 12 - 8 * progress / all;
				DrawDisc(14, x - 30, y, radius);
				Graphics2D.DrawHorizontalLine(ProgramState.flash ? '═' : '─', 11, -1, x - 30 + radius + 1, y, x + 20);
				Graphics2D.DrawCharacter(13, 'E', x + 21, y);
			}
			string text = ProgramState.language.GetText("cutscene" + GameState.cutsceneIndex + "Slide" + GameState.cutsceneSlide);
			string[] lines = text.Split("<br/>");
			for (int i = 0; i < lines.Length; i++)
				Graphics2D.DrawCentreText(lines[i], x, ProgramState.screenHeight - 14 + i);
			string prompt = ProgramState.language.GetText("cutscenePrompt");
			UiDrawUtil.DrawButton(prompt, ProgramState.actionInterfaceColour, x - prompt.Length / 2 - 1, ProgramState.screenHeight - 4);
		}

		// A filled disc; a cell is twice as high as wide
		private static void DrawDisc(short colour, int x, int y, int radius)
		{
			// Column distances are quartered when squared, so the disc spans twice as many columns
			// as rows and looks round: radius 2 covers columns -4 to 4 on the centre row.
			for (int row = -radius; row <= radius; row++)
				for (int column = -2 * radius; column <= 2 * radius; column++)
					if (column * column / 4 + row * row <= radius * radius)
						Graphics2D.DrawCharacter(colour, colour, ' ', x + column, y + row);
		}
	}
}
