using System;
using System.Collections.Generic;

namespace Game
{
	/* Operations on the cosmic database's pages
	 */
	class DatabaseUtil
	{
		public static bool IsClassified(string key)
		{
			throw new NotImplementedException();
		}

		public static string Censor(string text)
		{
			throw new NotImplementedException();
		}

		public static bool DrawPage(string key, string text, int x, int y, int fromLine, int toLine, List<string> linkKeys, bool cursoring)
		{
			throw new NotImplementedException();
		}

		public static void OpenAllParentsAbove(DatabasePage page)
		{
			throw new NotImplementedException();
		}
	}
}
