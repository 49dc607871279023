namespace Game
{
	/* A wall, floor or ceiling picture for the 3d view: console colour indices by [x, y], and a second animation frame
	 */
	class Texture
	{
		public const int RESOLUTION = 32;
		public const int PIXEL = RESOLUTION / 2;

		public short[,] bitmap, secondFrame;
		public int width, height;
		public bool animated, isTransparent;

		public Texture(short[,] source)
		{
			width = source.GetLength(0);
			height = source.GetLength(1);
			bitmap = (short[,]) source.Clone();
			secondFrame = (short[,]) source.Clone();
			CheckTransparency();
		}

		// Stamps the image's opaque pixels on both frames at (x, y)
		public void DrawOn(short[,] image, int x, int y)
		{
			for (int i = 0; i < image.GetLength(0) && x + i < width; i++)
			{
				for (int j = 0; j < image.GetLength(1) && y + j < height; j++)
				{
					if (image[i, j] != Constant.TRANSPARENT_3D)
					{
						bitmap[x + i, y + j] = secondFrame[x + i, y + j] = image[i, j];
					}
				}
			}
			CheckTransparency();
		}

		private void CheckTransparency()
		{
			isTransparent = false;
			foreach (short colour in bitmap)
			{
				if (colour == Constant.TRANSPARENT_3D) isTransparent = true;
			}
		}
	}
}
