using System;
using System.Collections.Generic;
using System.IO;

namespace Game
{
	/* Operations on the cosmic database's pages
	 */
	class DatabaseUtil
	{
		private const string LINK_PRECEDERS = " .:<>,";

		// Pages censored until the story reaches a point, by key
		private static readonly Dictionary<string, int> classifiedUntil = new Dictionary<string, int>();

		// Reads Data/database.dat: one page a line, "key|tile|story point that declassifies it", children indented by a tab
		public static void Load()
		{
			List<DatabasePage> parents = new List<DatabasePage>();
			Dictionary<DatabasePage, List<DatabasePage>> children = new Dictionary<DatabasePage, List<DatabasePage>>();
			Resource.flatDatabase = new Dictionary<string, DatabasePage>();
			classifiedUntil.Clear();
			foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", "database.dat")))
			{
				if (line.Trim().Length == 0)
					continue;
				int depth = line.Length - line.TrimStart('\t').Length;
				string[] fields = line.Trim().Split('|');
				DatabasePage page = new DatabasePage { key = fields[0], tile = fields.Length > 1 && fields[1].Length > 0 ? byte.Parse(fields[1]) : (byte) 0 };
				if (fields.Length > 2)
					classifiedUntil[page.key] = int.Parse(fields[2]);
				parents.RemoveRange(depth, parents.Count - depth);
				if (depth == 0)
					Resource.database = page;
				else
				{
					page.parent = parents[depth - 1];
					if (!children.ContainsKey(page.parent))
						children[page.parent] = new List<DatabasePage>();
					children[page.parent].Add(page);
					Resource.flatDatabase[page.key] = page;
				}
				parents.Add(page);
			}
			foreach (KeyValuePair<DatabasePage, List<DatabasePage>> pair in children)
				pair.Key.pages = pair.Value.ToArray();
			GameState.currentDatabasePage = Resource.database;
		}

		public static bool IsClassified(string key)
		{
			return classifiedUntil.TryGetValue(key, out int storyPoint) && GameState.storyPoint < storyPoint;
		}

		// Blocks out letters and digits, keeping the length and everything else
		public static string Censor(string text)
		{
			char[] characters = text.ToCharArray();
			for (int i = 0; i < characters.Length; i++)
				if (char.IsLetterOrDigit(characters[i]))
					characters[i] = '█';
			return new string(characters);
		}

		// Lines [fromLine, toLine) of the <br/>-split text; the pages it names (linkKeys) are coloured, and numbered
		// 1–9 while cursoring, in the order the processor follows them. True when the last line was drawn
		public static bool DrawPage(string key, string text, int x, int y, int fromLine, int toLine, List<string> linkKeys, bool cursoring)
		{
			string[] lines = text.Split("<br/>");
			int[] lineStarts = new int[lines.Length];
			for (int i = 1; i < lines.Length; i++)
				lineStarts[i] = lineStarts[i - 1] + lines[i - 1].Length + 1;
			for (int i = fromLine; i < toLine && i < lines.Length; i++)
				Graphics2D.DrawText(lines[i], x, y + i - fromLine);
			if (linkKeys != null)
			{
				string flat = string.Join(" ", lines).ToLower();
				List<int[]> links = new List<int[]>();
				foreach (string linkKey in linkKeys)
				{
					string link = linkKey.ToLower();
					if (link.Equals(key.ToLower()))
						continue;
					int index = flat.IndexOf(link, key.ToLower().Contains(link) ? Math.Min(key.Length, flat.Length) : 0);
					if (index == 0 || index > 0 && LINK_PRECEDERS.IndexOf(flat[index - 1]) > -1)
						links.Add(new int[] { index, link.Length });
				}
				links.Sort((a, b) => a[0] - b[0]);
				for (int n = 0; n < links.Count; n++)
				{
					for (int p = links[n][0]; p < links[n][0] + links[n][1]; p++)
					{
						int line = Array.FindLastIndex(lineStarts, start => start <= p);
						if (line >= fromLine && line < toLine)
						{
							int column = p - lineStarts[line];
							Graphics2D.DrawCharacter(ProgramState.actionInterfaceColour, flat[p] == ' ' ? ' ' : lines[line][column], x + column, y + line - fromLine);
							if (cursoring && n < 9 && p == links[n][0])
								Graphics2D.DrawCharacter(15, 4, (char) ('1' + n), x + column - 1, y + line - fromLine);
						}
					}
				}
			}
			return toLine >= lines.Length;
		}

		// Opens the page and every page above it, each pointing at the way down
		public static void OpenAllParentsAbove(DatabasePage page)
		{
			for (DatabasePage p = page; p != null; p = p.parent)
			{
				p.open = true;
				if (p.parent != null)
					p.parent.navigation = Array.IndexOf(p.parent.pages, p);
			}
		}
	}
}
