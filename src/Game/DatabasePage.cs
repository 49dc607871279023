/*
 * Holds a database page's place in the page tree and its pictures. It also word-wraps the page's
 * localised text, caching the result.
 */
using System;
using System.Collections.Generic;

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

		private string cachedSource, cachedText;
		private int cachedWidth;

		// The page's text word-wrapped to width columns, lines joined with <br/>
		public string GetCachedText(int width)
		{
			string source = ProgramState.language.GetText("database page " + key);
			// The cache is keyed on the source text and the width, so a language change or a new
			// width rebuilds it.
			if (source == cachedSource && width == cachedWidth)
				return cachedText;
			List<string> lines = new List<string>();
			foreach (string paragraph in source.Split("<br/>"))
			{
				string line = "";
				foreach (string word in paragraph.Split(' '))
				{
					string rest = word;
					// The line is flushed when the space plus the word would pass the width.
					if (line.Length > 0 && line.Length + 1 + rest.Length > width)
					{
						lines.Add(line);
						line = "";
					}
					// Words longer than the width are cut into width-sized pieces: at width 5,
					// "abcdefgh" gives a line "abcde" and carries on with "fgh".
					while (rest.Length > width)
					{
						lines.Add(rest.Substring(0, width));
						rest = rest.Substring(width);
					}
					line += (line.Length > 0 ? " " : "") + rest;
				}
				// Every paragraph ends its own line, so an empty paragraph becomes an empty line.
				lines.Add(line);
			}
			cachedSource = source;
			cachedWidth = width;
			cachedText = string.Join("<br/>", lines);
			return cachedText;
		}
	}
}
