using System;

namespace Game
{
	/* What the crew can do: Constant.CREW_ACTION_MAP by position
	 */
	class ActionUtil
	{
		public static bool CanPerform(int action)
		{
			return GetCrewMemberWhoCanPerform(action) > -1;
		}

		// The first crew slot whose position has the action, or -1
		public static int GetCrewMemberWhoCanPerform(int action)
		{
			for (int i = 0; i < GameState.crew.GetLength(0); i++)
			{
				byte position = GameState.crew[i, Constant.CREW_KEY_RANK];
				if (GameState.crew[i, Constant.CREW_KEY_TYPE] > 0 && position < Constant.CREW_ACTION_MAP.Length &&
				    Array.IndexOf(Constant.CREW_ACTION_MAP[position], (byte) action) > -1)
				{
					return i;
				}
			}
			return -1;
		}

		public static void FlagCannotPerform(Beeper beeper)
		{
			beeper.BeepError();
			ProgramUtil.Warn(ProgramState.language.GetText("noCrewForAction"));
		}
	}
}
