/*
 * Gives the clock and fills the single message slot: Message and Warn each clear the other's text
 * and restart the same 30-tick countdown.
 */
namespace Game
{
	/* Utility operations for the program: time and messages
	 */
	static class ProgramUtil
	{
		public const byte MESSAGE_TICKS = 30;

		public static long GetMillis()
		{
			// A 64-bit count of milliseconds, so it does not wrap.
			return global::System.Environment.TickCount64;
		}

		public static void Message(string message)
		{
			ProgramState.message     = message;
			ProgramState.warning     = null;
			ProgramState.messageTick = MESSAGE_TICKS;
		}

		public static void Warn(string warning)
		{
			ProgramState.warning     = warning;
			ProgramState.message     = null;
			ProgramState.messageTick = MESSAGE_TICKS;
		}

		public static void ResetAutosave()
		{
			ProgramState.lastAutosaveUpdate = GetMillis();
		}
	}
}
