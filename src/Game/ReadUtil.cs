using System;
using System.IO;

namespace Game
{
	/* Loading: the saves folder and the saved cosmoses in it
	 */
	static class ReadUtil
	{
		public const string SAVES_DIR_VARIABLE = "GAME_SAVES_DIR";
		public const string SAVE_EXTENSION = ".cosmos";

		// GAME_SAVES_DIR, or ~/.corvette/saves
		public static string GetSavesDirectory()
		{
			string folder = Environment.GetEnvironmentVariable(SAVES_DIR_VARIABLE);
			if (string.IsNullOrEmpty(folder))
			{
				folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".corvette", "saves");
			}
			return folder;
		}

		public static bool GetAnyCosmos()
		{
			string folder = GetSavesDirectory();
			return Directory.Exists(folder) && Directory.GetFiles(folder, "*" + SAVE_EXTENSION).Length > 0;
		}
	}
}
