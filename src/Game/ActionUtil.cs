using System;

namespace Game
{
	/* What the crew can do: Constant.CREW_ACTION_MAP by position
	 */
	class ActionUtil
	{
		public static bool CanPerform(int action)
		{
			throw new NotImplementedException();
		}

		public static int GetCrewMemberWhoCanPerform(int action)
		{
			throw new NotImplementedException();
		}

		public static void FlagCannotPerform(Beeper beeper)
		{
			throw new NotImplementedException();
		}
	}
}
