namespace Game
{
	/* Runs the SDARS menus' clock: the slide-in ticks and the short flash of the last pressed button
	 */
	class SdarsProcessor
	{
		private long lastTick;
		private long actionTime;
		private int seenAction;

		public void Process()
		{
			long now = ProgramUtil.GetMillis();
			if (now >= lastTick + Sdars.TICK)
			{
				Sdars.Tick();
				lastTick = now;
			}
			if (Sdars.lastAction != seenAction)
			{
				seenAction = Sdars.lastAction;
				actionTime = now;
			}
			if (Sdars.lastAction != 0 && now >= actionTime + Sdars.LONG_TICK)
			{
				Sdars.lastAction = seenAction = 0;
			}
		}
	}
}
