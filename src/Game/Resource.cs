using System.Collections.Generic;

namespace Game
{
	/* Images, textures and the database. The game's art is not here: images are blank placeholders of one flat colour
	 */
	static class Resource
	{
		public static short[,] title, cobweb, quartersScene, emptyShelves, emptyShipWall2, safeShipWall2;
		public static short[][,] items, numbers;
		public static Texture[] wallTextures, floorTextures, ceilingTextures;
		public static Texture safeShipCentreView;
		public static DatabasePage database;
		public static Dictionary<string, DatabasePage> flatDatabase;

		public static void Load()
		{
			title = Blank(64, 14, 1);
			cobweb = Blank(10, 12, 7);
			quartersScene = Blank(120, 120, 8);
			emptyShelves = Blank(32, 32, 7);
			emptyShipWall2 = Blank(32, 32, 8);
			safeShipWall2 = Blank(32, 32, 8);
			items = new short[256][,];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = Blank(10, 12, (short) (1 + i % 15));
			}
			numbers = new short[10][,];
			for (int i = 0; i < numbers.Length; i++)
			{
				numbers[i] = Blank(4, 7, 12);
			}
			flatDatabase = new Dictionary<string, DatabasePage>();
			LoadTextures();
		}

		// Flat textures of RESOLUTION × RESOLUTION; windows, open doorways, the airlock open, the core casing and the empty slot 73
		// are see-through; billboards (things and people) are a block with see-through margins, the counter and curtain a lower half
		private static void LoadTextures()
		{
			wallTextures = new Texture[86];
			for (int i = 0; i < wallTextures.Length; i++)
			{
				bool clear = i == 3 || i == 6 || i == 7 || i == 15 || i == 55 || i == 73 || i == 84;
				short[,] image = Blank(Texture.RESOLUTION, Texture.RESOLUTION, clear ? Constant.TRANSPARENT_3D : (short) (1 + i % 15));
				bool sprite = i == 11 || i == 22 || (i >= 43 && i <= 48) || i == 50 || i == 56 || (i >= 58 && i <= 72) || i == 78;
				for (int x = 0; x < Texture.RESOLUTION; x++)
				{
					for (int y = 0; y < Texture.RESOLUTION; y++)
					{
						if ((sprite && (x < 8 || x >= 24 || y < 6)) || ((i == 17 || i == 21) && y < 16)) image[x, y] = Constant.TRANSPARENT_3D;
					}
				}
				wallTextures[i] = new Texture(image);
			}
			floorTextures = new Texture[9];
			ceilingTextures = new Texture[9];
			for (int i = 0; i < floorTextures.Length; i++)
			{
				floorTextures[i] = new Texture(Blank(Texture.RESOLUTION, Texture.RESOLUTION, 8));
				ceilingTextures[i] = new Texture(Blank(Texture.RESOLUTION, Texture.RESOLUTION, 7));
			}
			safeShipCentreView = new Texture(Blank(Texture.RESOLUTION, Texture.RESOLUTION, 1));
		}

		private static short[,] Blank(int width, int height, short colour)
		{
			short[,] image = new short[width, height];
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					image[i, j] = colour;
				}
			}
			return image;
		}
	}
}
