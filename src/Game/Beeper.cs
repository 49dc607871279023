namespace Game
{
	/* Beeps with the terminal bell. The bell is written by Graphics2D.Flush with the next frame, so a beep never blocks
	 */
	class Beeper
	{
		public bool on;

		internal static volatile bool bellPending;

		public void BeepAcknowledge()
		{
			Beep();
		}

		public void BeepError()
		{
			Beep();
		}

		public void BeepMessage()
		{
			Beep();
		}

		private void Beep()
		{
			if (on)
				bellPending = true;
		}
	}
}
