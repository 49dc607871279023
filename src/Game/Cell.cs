namespace Game
{
	/* One character cell of Graphics2D's screen buffer
	 */
	struct Cell
	{
		public char  Character;
		public short ForeColour;
		public short BackColour;
	}
}
