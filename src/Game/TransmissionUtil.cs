namespace Game
{
	/* The ship's log of transmissions: the newest is the current one
	 */
	class TransmissionUtil
	{
		public const int MAX_TRANSMISSIONS = 100;

		public static Transmission GetCurrent()
		{
			int count = GameState.transmissions.Count;
			// Returns null when the log is empty.
			return count > 0 ? GameState.transmissions[count - 1] : null;
		}

		public static void Send(byte frame, string text)
		{
			Send(frame, -1, -1, text);
		}

		public static void Send(byte frame, int systemIndex, string text)
		{
			Send(frame, systemIndex, -1, text);
		}

		// A new unseen transmission at the end of the log, which the panel then shows
		public static void Send(byte frame, int systemIndex, int entityIndex, string text)
		{
			GameState.transmissions.Add(new Transmission(frame, systemIndex, entityIndex, -1, -1, text));
			// The log is capped at 100 by dropping the oldest, so every index into the list shifts
			// down by one.
			if (GameState.transmissions.Count > MAX_TRANSMISSIONS)
				GameState.transmissions.RemoveAt(0);
			// The new transmission becomes the one shown.
			GameState.transmissionIndex = GameState.transmissions.Count - 1;
			// The static lasts until STATIC_LENGTH after now.
			GameState.transmissionStaticUpdate = ProgramUtil.GetMillis() + Constant.STATIC_LENGTH;
		}
	}
}
