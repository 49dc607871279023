/*
 * Each call reads the keys once. Typing or a key lock ignores them all, R toggles the panel and
 * jumps to the newest entry, and the cursor is clamped before the shown entry is marked seen.
 */
namespace Game
{
	/* The transmissions panel: R opens and closes it, Ctrl+↑/↓ go through the log; what is shown is seen
	 */
	class TransmissionsProcessor
	{
		private Input input;

		public TransmissionsProcessor(Input input)
		{
			this.input = input;
		}

		public void Process()
		{
			if (ProgramState.typing || ProgramState.keyLock)
				return;
			int count = GameState.transmissions.Count;
			if (input.rKey)
			{
				Sdars.lastAction = Sdars.ACTION_TRANSMISSIONS;
				GameState.transmissionsOpen = !GameState.transmissionsOpen;
				GameState.transmissionIndex = count - 1;
			}
			if (!GameState.transmissionsOpen || count == 0)
				return;
			if (input.ctrlUpKey && GameState.transmissionIndex > 0)
				GameState.transmissionIndex--;
			else if (input.ctrlDownKey && GameState.transmissionIndex < count - 1)
				GameState.transmissionIndex++;
			// This keeps the index inside the log even if it was set when the log had another
			// length.
			GameState.transmissionIndex = global::System.Math.Clamp(GameState.transmissionIndex, 0, count - 1);
			GameState.transmissions[GameState.transmissionIndex].seen = true;
		}
	}
}
