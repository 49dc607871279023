/*
 * Holds one language's key-to-text table and loads every language at start. Lookups fall back from
 * the current language to ProgramState.defaultLanguage, and then to the key itself, "#" and the
 * tile number, or the number as text. LoadAll fills ProgramState.languages with each file under
 * its own code. A code like "fr-ca" is also filed under "fr" when that entry is free. LoadAll then
 * makes sure an "en-gb" language exists and sets it as both default and current.
 */
using System.Collections.Generic;
using System.IO;

namespace Game
{
	class Language
	{
		public readonly string code;
		private readonly Dictionary<string, string> texts;

		public Language(string code, Dictionary<string, string> texts)
		{
			this.code = code;
			this.texts = texts;
		}

		public string GetText(string key, params object[] args)
		{
			string text = Lookup(key) ?? key;
			if (args == null || args.Length == 0)
			{
				return text;
			}
			for (int i = 0; i < args.Length; i++)
			{
				// Each {i} becomes args[i] and a null argument becomes empty, so
				// GetText("beamedDown", name, 1) fills {0} and {1}; placeholders with no argument
				// stay as written.
				text = text.Replace("{" + i + "}", args[i] == null ? "" : args[i].ToString());
			}
			return text;
		}

		public string GetTileName(int tile)
		{
			return Lookup("tile" + tile) ?? "#" + tile;
		}

		public string GetTileInfo(int tile)
		{
			return Lookup("tileInfo" + tile) ?? GetTileName(tile);
		}

		public string GetColourName(short colour)
		{
			return Lookup("colour" + colour) ?? colour.ToString();
		}

		public string GetActionName(int action)
		{
			return Lookup("action" + action) ?? action.ToString();
		}

		private string Lookup(string key)
		{
			if (key == null)
			{
				return null;
			}
			if (texts.TryGetValue(key, out string text))
			{
				return text;
			}
			// The default language skips this branch, so the chain stops after one step.
			if (this != ProgramState.defaultLanguage && ProgramState.defaultLanguage != null)
			{
				return ProgramState.defaultLanguage.Lookup(key);
			}
			return null;
		}

		// Reads every <code>.txt in the Data folder beside the program (one key=text a line)
		public static void LoadAll()
		{
			ProgramState.languages = new Dictionary<string, Language>();
			ProgramState.availableLanguages = new List<string>();
			string folder = Path.Combine(global::System.AppContext.BaseDirectory, "Data");
			if (Directory.Exists(folder))
			{
				string[] files = Directory.GetFiles(folder, "*.txt");
				// Ordinal sorting makes the order of availableLanguages, and so the option
				// selector's order, independent of how the file system lists the folder.
				global::System.Array.Sort(files, global::System.StringComparer.Ordinal);
				foreach (string file in files)
				{
					string code = Path.GetFileNameWithoutExtension(file).ToLowerInvariant();
					ProgramState.languages[code] = new Language(code, Parse(File.ReadAllLines(file)));
					ProgramState.availableLanguages.Add(code);
					int dash = code.IndexOf('-');
					// A real "fr" file still wins: its own entry is set by plain assignment, which
					// overwrites an alias made earlier.
					if (dash > 0 && !ProgramState.languages.ContainsKey(code.Substring(0, dash)))
					{
						ProgramState.languages[code.Substring(0, dash)] = ProgramState.languages[code];
					}
				}
			}
			if (!ProgramState.languages.TryGetValue("en-gb", out ProgramState.defaultLanguage))
			{
				ProgramState.defaultLanguage = new Language("en-gb", new Dictionary<string, string>());
				ProgramState.languages["en-gb"] = ProgramState.defaultLanguage;
			}
			ProgramState.language = ProgramState.defaultLanguage;
		}

		public static Dictionary<string, string> Parse(string[] lines)
		{
			var texts = new Dictionary<string, string>();
			foreach (string line in lines)
			{
				int equals = line.IndexOf('=');
				// Lines with no '=', with '=' first (an empty key) or starting with '#' are
				// skipped; the key is trimmed but the text keeps its spaces, and a later duplicate
				// key overwrites the earlier one.
				if (equals <= 0 || line.StartsWith("#"))
				{
					continue;
				}
				texts[line.Substring(0, equals).Trim()] = line.Substring(equals + 1);
			}
			return texts;
		}
	}
}
