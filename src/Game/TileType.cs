namespace Game
{
	/* Bounds of the tile id ranges: raw resources lie between them
	 */
	class TileType
	{
		public const byte FirstBuiltInTile = 0, FirstVerticesTile = 86;
	}
}
