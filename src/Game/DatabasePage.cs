using System;

namespace Game
{
	/* A page of the cosmic database; the root is Resource.database
	 */
	class DatabasePage
	{
		public string key;
		public DatabasePage parent;
		public DatabasePage[] pages;
		public int navigation;
		public bool open;
		public byte tile;
		public short[,] image;
		public byte[,] ground;
		public byte[,] air;
		public int indexOnPage;

		public string GetCachedText(int width)
		{
			throw new NotImplementedException();
		}
	}
}
