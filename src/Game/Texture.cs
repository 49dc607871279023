using System;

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
			foreach (short colour in bitmap)
			{
				if (colour == Constant.TRANSPARENT_3D) isTransparent = true;
			}
		}

		public void DrawOn(short[,] image, int x, int y)
		{
			throw new NotImplementedException();
		}
	}
}
