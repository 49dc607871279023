using System;

namespace Game
{
	/* Texts made up from the language file
	 */
	class LanguageUtil
	{
		public static string GetOnOffString(bool on)
		{
			return ProgramState.language.GetText(on ? "on" : "off");
		}

		private static readonly Random random = new Random();

		// The last words of a crashed ship's log, naming where it came down
		public static string GenerateCrashLog(System system, Entity entity)
		{
			return ProgramState.language.GetText("crashLog", GenerateUnknownName(), entity.name, system.name, GetRandomNonsense());
		}

		public static string GenerateUnknownName()
		{
			return CosmosGenerator.GetRandomName();
		}

		// Words of no language at all
		public static string GetRandomNonsense()
		{
			string text = GenerateUnknownName();
			for (int i = 2 + random.Next(4); i > 0; i--)
				text += " " + GenerateUnknownName().ToLowerInvariant();
			return text + "!";
		}
	}
}
