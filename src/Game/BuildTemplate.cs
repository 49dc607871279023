namespace Game
{
	/* Something the player can build: its tile and the resources it costs, rows of {tile, quantity}
	 */
	class BuildTemplate
	{
		public byte tile;
		public byte[,] resources;

		public BuildTemplate(byte tile, byte[,] resources)
		{
			this.tile = tile;
			this.resources = resources;
		}
	}
}
