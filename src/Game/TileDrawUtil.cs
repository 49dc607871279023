using System;

namespace Game
{
	/* Drawing single tiles and blueprints
	 */
	class TileDrawUtil
	{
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
				case 109: case 192: case 196: return 7;
				default: return tile < 32 ? (short) 14 : (short) 5;
			}
		}

		// One plain colour per kind of air tile: raw materials, the petroop pump, the rest
		public static short GetAirColour(byte tile)
		{
			if (tile >= 2 && tile <= 14)
				return 14;
			return tile == 126 ? (short) 13 : (short) 15;
		}

		public static void DrawSpecialAirTile(byte tile, int x, int y, int frame, int offset, int backColour, bool flip)
		{
			throw new NotImplementedException();
		}

		public static void DrawNormalGroundTile(byte tile, int x, int y, int frame, int offsetX, int offsetY, int backColour, bool flip)
		{
			throw new NotImplementedException();
		}

		public static void DrawNormalAirTile(byte tile, int x, int y, int frame, int offset, bool flip)
		{
			throw new NotImplementedException();
		}

		public static void DrawBlueprint(byte[,] ground, byte[,] air, int x, int y)
		{
			throw new NotImplementedException();
		}
	}
}
