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

		public static string GenerateCrashLog(System system, Entity entity)
		{
			throw new NotImplementedException();
		}

		public static string GenerateUnknownName()
		{
			throw new NotImplementedException();
		}

		public static string GetRandomNonsense()
		{
			throw new NotImplementedException();
		}
	}
}
