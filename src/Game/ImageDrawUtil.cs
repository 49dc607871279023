namespace Game
{
	static class ImageDrawUtil
	{
		private static readonly string[] EYES = { "o.o", "-.-", "o.O", "^.^" };

		// Pixels image[x, y] drawn two rows to a cell with half blocks; TRANSPARENT_3D pixels leave the cell behind
		public static void DrawImage(short[,] image, int x, int y)
		{
			int width = image.GetLength(0), height = image.GetLength(1);
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j += 2)
				{
					short top = image[i, j];
					short bottom = j + 1 < height ? image[i, j + 1] : Constant.TRANSPARENT_3D;
					if (top != Constant.TRANSPARENT_3D && bottom != Constant.TRANSPARENT_3D)
					{
						Graphics2D.DrawCharacter(top, bottom, '▀', x + i, y + j / 2);
					}
					else if (top != Constant.TRANSPARENT_3D)
					{
						Graphics2D.DrawCharacter(top, '▀', x + i, y + j / 2);
					}
					else if (bottom != Constant.TRANSPARENT_3D)
					{
						Graphics2D.DrawCharacter(bottom, '▄', x + i, y + j / 2);
					}
				}
			}
		}

		// A crew portrait, 7 × 3 cells: frames come in groups of four (one species each), 27–30 being doggos
		public static void DrawCharacterFrame(byte frame, int x, int y)
		{
			bool doggo = frame >= 27 && frame <= 30;
			short colour = doggo ? (short) 14 : (short) (9 + frame / 4 % 7);
			Graphics2D.DrawColouredText(doggo ? " U   U " : " /\\_/\\ ", colour, x, y);
			Graphics2D.DrawColouredText("( " + EYES[frame % 4] + " )", colour, x, y + 1);
			Graphics2D.DrawColouredText(doggo ? "  (w)  " : " > ^ < ", colour, x, y + 2);
		}

		public static void DrawScene(short[,] scene)
		{
			DrawImage(scene, 0, 0);
		}
	}
}
