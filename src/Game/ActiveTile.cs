namespace Game
{
	/* A tile of some body that the cosmos tick processes (a machine, plant or creature); SystemIndex -1 is a free slot
	 */
	struct ActiveTile
	{
		public int SystemIndex, EntityIndex, X, Z;

		public ActiveTile(int systemIndex, int entityIndex, int x, int z)
		{
			SystemIndex = systemIndex;
			EntityIndex = entityIndex;
			X = x;
			Z = z;
		}

		public static ActiveTile ChangeX(ActiveTile tile, int dx)
		{
			return new ActiveTile(tile.SystemIndex, tile.EntityIndex, tile.X + dx, tile.Z);
		}

		public static ActiveTile ChangeZ(ActiveTile tile, int dz)
		{
			return new ActiveTile(tile.SystemIndex, tile.EntityIndex, tile.X, tile.Z + dz);
		}
	}
}
