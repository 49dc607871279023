namespace Game
{
	/* A message received by the ship (or a speech in the bar, at location -1); frame is the portrait
	 */
	class Transmission
	{
		public byte frame;
		public int systemIndex, entityIndex, x, z;
		public string text;
		public bool seen;

		public Transmission(byte frame, int systemIndex, int entityIndex, int x, int z, string text)
		{
			this.frame = frame;
			this.systemIndex = systemIndex;
			this.entityIndex = entityIndex;
			this.x = x;
			this.z = z;
			this.text = text;
		}
	}
}
