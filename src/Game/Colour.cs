/*
 * Maps the sixteen colour indices to ANSI escape codes and gives each dark colour its bright twin.
 */
namespace Game
{
	/* Colour indices 0-15 in ConsoleColor order, and their ANSI codes
	 */
	static class Colour
	{
		private static readonly int[] ANSI_FORE = { 30, 34, 32, 36, 31, 35, 33, 37, 90, 94, 92, 96, 91, 95, 93, 97 };

		/// <summary>
		/// Dark colours 0-7 gain 8 (4 becomes 12); anything else becomes 15.
		/// </summary>
		public static short Brighten(short colour)
		{
			return colour >= 0 && colour < 8 ? (short) (colour + 8) : (short) 15;
		}

		public static int GetAnsiFore(short colour)
		{
			return ANSI_FORE[colour & 15];
		}

		public static int GetAnsiBack(short colour)
		{
			// ANSI background codes sit 10 above the foreground ones, for example 30 to 40 and 90
			// to 100.
			return ANSI_FORE[colour & 15] + 10;
		}
	}
}
