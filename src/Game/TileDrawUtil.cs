namespace Game
{
	/* Drawing single tiles and blueprints, one cell a tile: the ground is the back colour, an air tile the first letter of its name
	 * in a colour by kind (machines cyan, switched off grey, plants green, creatures red, super-structures magenta, items yellow)
	 */
	class TileDrawUtil
	{
		private static readonly char[] letters = new char[256];
		private static Language lettersLanguage;

		// One plain colour per kind of ground tile (ConsoleColor order)
		public static short GetGroundColour(byte tile)
		{
			switch (tile)
			{
				case 0: return 0;
				case 1: return 1;
				case 20: case 234: return 4;
				case 98: return 8;
				case 99: return 6;
				case 100: return 10;
				case 101: return 2;
				case 102: return 3;
				case 104: case 109: case 192: case 196: return 7;
				default: return tile < 32 ? (short) 14 : (short) 5;
			}
		}

		public static short GetAirColour(byte tile)
		{
			if ((tile >= 105 && tile <= 113) || tile == 117 || tile == 121 || tile == 124 || tile == 157)
				return 11;
			if ((tile >= 86 && tile <= 92) || tile == 103 || tile == 218)
				return 8;
			if ((tile >= 114 && tile <= 120) || (tile >= 154 && tile <= 160) || tile == 94 || tile == 122 || tile == 123)
				return 10;
			if (tile == 204 || tile == 205 || tile == 233 || tile == 17)
				return 12;
			if ((tile >= 206 && tile <= 217) || tile >= 240 || tile == 126 || tile == 235)
				return 13;
			return tile == 239 ? (short) 9 : (short) 14;
		}

		// The first letter of the tile's name; blank for the clear tiles
		public static char GetLetter(byte tile)
		{
			if (lettersLanguage != ProgramState.language)
			{
				for (int i = 0; i < 256; i++)
				{
					string name = ProgramState.language.GetTileName(i);
					letters[i] = string.IsNullOrEmpty(name) ? '?' : name[0];
				}
				letters[0] = letters[15] = ' ';
				letters[TileUtil.WAVE] = '~';
				letters[193] = 'v';
				letters[202] = '░';
				letters[201] = letters[203] = '≈';
				lettersLanguage = ProgramState.language;
			}
			return letters[tile];
		}

		// A special air tile keeps the cell's back colour when backColour is 16 (transparent)
		public static void DrawSpecialAirTile(byte tile, int x, int y, int frame, int offset, int backColour, bool flip)
		{
			if (backColour < 16)
				Graphics2D.DrawCharacter(GetAirColour(tile), (short) backColour, GetLetter(tile), x, y);
			else
				Graphics2D.DrawCharacter(GetAirColour(tile), GetLetter(tile), x, y);
		}

		// Plain grounds are a blank cell of their colour; built grounds and deposits carry their letter
		public static void DrawNormalGroundTile(byte tile, int x, int y, int frame, int offsetX, int offsetY, int backColour, bool flip)
		{
			short back = GetGroundColour(tile);
			bool plain = tile == 0 || tile == 1 || (tile >= 98 && tile <= 102) || tile == 104;
			Graphics2D.DrawCharacter(back >= 7 ? (short) 0 : (short) 15, back, plain ? ' ' : GetLetter(tile), x, y);
		}

		public static void DrawNormalAirTile(byte tile, int x, int y, int frame, int offset, bool flip)
		{
			Graphics2D.DrawCharacter(GetAirColour(tile), GetLetter(tile), x, y);
		}

		public static void DrawBlueprint(byte[,] ground, byte[,] air, int x, int y)
		{
			for (int i = 0; i < ground.GetLength(0); i++)
				for (int j = 0; j < ground.GetLength(1); j++)
				{
					DrawNormalGroundTile(ground[i, j], x + i, y + j, 0, 0, 0, 16, false);
					if (air != null && air[i, j] != 0 && air[i, j] != 15)
						DrawNormalAirTile(air[i, j], x + i, y + j, 0, 0, false);
				}
		}
	}
}
