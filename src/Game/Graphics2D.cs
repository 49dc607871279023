/*
 * Keeps a grid of cells indexed [x, y] that drawing calls fill, and sends it to the terminal as
 * ANSI text. The Draw methods go through SetCell, which drops anything off the grid, so shapes may
 * hang over the edges. Flush compares the grid with a copy of what the terminal last showed and
 * writes only the cells that changed. A resize or Open makes Flush repaint everything, and all
 * writes share one lock.
 */
using System;
using System.IO;
using System.Text;

namespace Game
{
	/* The character-cell frame buffer, and its output to the terminal with ANSI colours
	 */
	static class Graphics2D
	{
		/// <summary>
		/// Nothing in this class allocates it, so it must be set before Clear, Flush or any
		/// drawing.
		/// </summary>
		public static Cell[,] screen;

		/// <summary>
		/// What the terminal is taken to show, cell by cell; null makes the next Flush repaint from
		/// a cleared terminal.
		/// </summary>
		private static Cell[,] shown;
		private static Stream output;
		/// <summary>
		/// Write and Close share this lock, so a frame can't be half written when Close resets the
		/// terminal. Close can call Write inside the lock because C# locks are reentrant.
		/// </summary>
		private static readonly object outputLock = new object();
		private static readonly StringBuilder frame = new StringBuilder(65536);
		private static int shownWidth, shownHeight;

		public static void Clear()
		{
			for (int i = 0; i < screen.GetLength(0); i++)
				for (int j = 0; j < screen.GetLength(1); j++)
				{
					screen[i, j].Character  = ' ';
					screen[i, j].ForeColour = 15;
					screen[i, j].BackColour = 0;
				}
		}

		// Terminal: alternate screen, hidden cursor, no line wrap
		public static void Open()
		{
			output = Console.OpenStandardOutput();
			// Dropping shown makes the next Flush clear the terminal and write every cell.
			shown  = null;
			Write("\x1b[?1049h\x1b[?25l\x1b[?7l\x1b[0m\x1b[2J");
		}

		public static void Close()
		{
			lock (outputLock)
			{
				// Undoes Open's codes: resets colours, clears, turns wrap back on, shows the
				// cursor and restores the main screen.
				Write("\x1b[0m\x1b[2J\x1b[?7h\x1b[?25h\x1b[?1049l");
				output = null;
			}
		}

		// Writes the cells that changed since the last flush, or every cell while the whole terminal is redrawn
		public static void Flush()
		{
			if (output == null)
				return;
			// Only the part of the buffer that fits the terminal window is written; if the console
			// size can't be read, the whole buffer is used.
			int width  = screen.GetLength(0), height = screen.GetLength(1);
			int termWidth = width, termHeight = height;
			try
			{
				termWidth  = Math.Min(width, Console.WindowWidth);
				termHeight = Math.Min(height, Console.WindowHeight);
			}
			catch (Exception) { }
			// On the first flush, or after the window size changes, shown is replaced and the
			// terminal cleared, so nothing stale stays on screen.
			if (shown == null || shownWidth != termWidth || shownHeight != termHeight)
			{
				shown       = new Cell[width, height];
				shownWidth  = termWidth;
				shownHeight = termHeight;
				frame.Append("\x1b[0m\x1b[2J");
			}
			// -1 matches no colour, so the first written cell always sends a colour code; after
			// that a code is sent only when the colours change, even across rows.
			short fore = -1, back = -1;
			for (int j = 0; j < termHeight; j++)
			{
				// The column the cursor reaches after the last write on this row, with -1 forcing
				// a move. Writing columns 3 and 4 of row 0 sends one move, \x1b[1;4H, then both
				// characters.
				int nextX = -1;
				for (int i = 0; i < termWidth; i++)
				{
					Cell cell = screen[i, j];
					// Control characters would move the terminal's cursor, so they are written as
					// spaces.
					if (cell.Character < ' ')
						cell.Character = ' ';
					if (!ProgramState.refreshLinuxTerminalOnDraw && cell.Character == shown[i, j].Character && cell.ForeColour == shown[i, j].ForeColour && cell.BackColour == shown[i, j].BackColour)
						continue;
					shown[i, j] = cell;
					if (nextX != i)
						frame.Append("\x1b[").Append(j + 1).Append(';').Append(i + 1).Append('H');
					if (cell.ForeColour != fore || cell.BackColour != back)
					{
						fore = cell.ForeColour;
						back = cell.BackColour;
						frame.Append("\x1b[").Append(Colour.GetAnsiFore(fore)).Append(';').Append(Colour.GetAnsiBack(back)).Append('m');
					}
					frame.Append(cell.Character);
					nextX = i + 1;
				}
			}
			// A pending bell goes out in the same write as the frame.
			if (Beeper.bellPending)
			{
				Beeper.bellPending = false;
				frame.Append('\a');
			}
			Write(frame.ToString());
			frame.Clear();
		}

		public static void RingBell()
		{
			if (Beeper.bellPending)
			{
				Beeper.bellPending = false;
				Write("\a");
			}
		}

		private static void Write(string text)
		{
			lock (outputLock)
			{
				// Before Open or after Close, output is null and the text is dropped.
				if (output == null || text.Length == 0)
					return;
				// Encoded as UTF-8 because the block and line characters drawn here are outside
				// ASCII.
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				output.Write(bytes, 0, bytes.Length);
				output.Flush();
			}
		}

		private static void SetCell(int x, int y, char c, short fore, short back)
		{
			if (x < 0 || y < 0 || x >= screen.GetLength(0) || y >= screen.GetLength(1))
				return;
			screen[x, y].Character  = c;
			screen[x, y].ForeColour = fore;
			screen[x, y].BackColour = back;
		}

		private static void SetCell(int x, int y, char c, short fore)
		{
			if (x < 0 || y < 0 || x >= screen.GetLength(0) || y >= screen.GetLength(1))
				return;
			screen[x, y].Character  = c;
			screen[x, y].ForeColour = fore;
		}

		public static void DrawText(string text, int x, int y)
		{
			DrawColouredText(text, 15, x, y);
		}

		// The first occurrence of the highlight character marks the hot key in colour 4
		public static void DrawText(string text, int x, int y, char highlight)
		{
			DrawText(text, x, y);
			// The match ignores case. In highlightCharacterMode the letter turns colour 4 on its
			// own background; otherwise it becomes white on a background of 4.
			int index = text.IndexOf(highlight.ToString(), StringComparison.OrdinalIgnoreCase);
			if (index < 0)
				return;
			if (ProgramState.highlightCharacterMode)
				SetCell(x + index, y, text[index], 4);
			else
				SetCell(x + index, y, text[index], 15, 4);
		}

		public static void DrawRightText(string text, int x, int y)
		{
			// The text ends at x: "abc" at 10 fills columns 8 to 10.
			DrawText(text, x - text.Length + 1, y);
		}

		public static void DrawCentreText(string text, int x, int y)
		{
			DrawText(text, x - text.Length / 2, y);
		}

		public static void DrawCentreText(string text, int x, int y, char highlight)
		{
			DrawText(text, x - text.Length / 2, y, highlight);
		}

		public static void DrawColouredText(string text, short colour, int x, int y)
		{
			if (text == null)
				return;
			for (int i = 0; i < text.Length; i++)
				SetCell(x + i, y, text[i], colour);
		}

		public static void DrawCharacter(short colour, char c, int x, int y)
		{
			SetCell(x, y, c, colour);
		}

		public static void DrawCharacter(short fore, short back, char c, int x, int y)
		{
			SetCell(x, y, c, fore, back);
		}

		public static void DrawCharacterRaw(short colour, char c, int x, int y)
		{
			SetCell(x, y, c, colour, colour);
		}

		public static void DrawCharacterRaw(short fore, short back, char c, int x, int y)
		{
			SetCell(x, y, c, fore, back);
		}

		public static void DrawBox(short colour, int x1, int y1, int x2, int y2)
		{
			for (int i = x1; i <= x2; i++)
				for (int j = y1; j <= y2; j++)
					SetCell(i, j, ' ', 15, colour);
		}

		// A filled panel whose top and bottom rows are half blocks
		public static void DrawRoundedBox(short colour, int x1, int y1, int x2, int y2)
		{
			// The corner cells of the top and bottom rows are skipped, and the half blocks face
			// inward, which rounds the corners.
			for (int i = x1 + 1; i < x2; i++)
			{
				SetCell(i, y1, '▄', colour);
				SetCell(i, y2, '▀', colour);
			}
			DrawBox(colour, x1, y1 + 1, x2, y2 - 1);
		}

		public static void DrawLine(short colour, int x1, int y1, int x2, int y2)
		{
			// The line is horizontal only when y1 equals y2; otherwise it is vertical at x1, and
			// x2 is ignored.
			if (y1 == y2)
				DrawHorizontalLine('─', colour, -1, x1, y1, x2);
			else
				DrawVerticalLine('│', colour, -1, x1, y1, y2);
		}

		// A back colour of -1 keeps the cells' background
		public static void DrawHorizontalLine(char c, short fore, short back, int x1, int y, int x2)
		{
			for (int i = Math.Min(x1, x2); i <= Math.Max(x1, x2); i++)
				if (back < 0)
					SetCell(i, y, c, fore);
				else
					SetCell(i, y, c, fore, back);
		}

		public static void DrawVerticalLine(char c, short fore, short back, int x, int y1, int y2)
		{
			for (int j = Math.Min(y1, y2); j <= Math.Max(y1, y2); j++)
				if (back < 0)
					SetCell(x, j, c, fore);
				else
					SetCell(x, j, c, fore, back);
		}

		// A turning globe of 50 × 25 cells at scale 1, from its top left corner; bands of land roll with planet3dAngleY
		public static void Draw3dPlanet(object rles, int x, int y, double scale)
		{
			// Columns are halved in dx because a cell is about twice as tall as it is wide. The
			// band is i*20/(int)(radius*4+1) plus planet3dAngleY/8, modulo 4, with 0 giving colour
			// 2 and anything else colour 1. At scale 1, i 25 and angle 0 give 500/51 = 9, and 9
			// mod 4 = 1, so colour 1.
			double radius = 12.5 * scale;
			for (int j = 0; j < (int) (radius * 2); j++)
				for (int i = 0; i < (int) (radius * 4); i++)
				{
					double dx = (i + 0.5) / 2 - radius, dy = j + 0.5 - radius;
					if (dx * dx + dy * dy <= radius * radius)
						SetCell(x + i, y + j, ' ', 15, (i * 20 / (int) (radius * 4 + 1) + GameState.planet3dAngleY / 8) % 4 == 0 ? (short) 2 : (short) 1);
				}
		}

		// Fills the database's dissolve mask again; DatabaseProcessor clears it bit by bit
		public static void RefreshDatabaseFade()
		{
			if (GameState.databaseFadeImage == null)
				GameState.databaseFadeImage = new bool[58, 34];
			for (int i = 0; i < GameState.databaseFadeImage.GetLength(0); i++)
				for (int j = 0; j < GameState.databaseFadeImage.GetLength(1); j++)
					GameState.databaseFadeImage[i, j] = true;
		}
	}
}
