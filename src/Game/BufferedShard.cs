namespace Game
{
	/* One screen column of a face, waiting in the renderer's buffers
	 */
	struct BufferedShard
	{
		public int Distance { get; }
		public int TextureX { get; }
		public int TextureId { get; }
		public int Height { get; }
		public int DrawX { get; }

		/// <summary>
		/// Immutable once built: every property is get-only and assigned only here.
		/// </summary>
		public BufferedShard(int distance, int textureX, int textureId, int height, int drawX)
		{
			Distance = distance;
			TextureX = textureX;
			TextureId = textureId;
			Height = height;
			DrawX = drawX;
		}
	}
}
