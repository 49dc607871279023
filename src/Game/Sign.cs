namespace Game
{
	/* A sign the player put up on a body's surface
	 */
	class Sign
	{
		public string text;
		public int systemIndex, entityIndex, x, z;

		public Sign(string text, int systemIndex, int entityIndex, int x, int z)
		{
			this.text = text;
			this.systemIndex = systemIndex;
			this.entityIndex = entityIndex;
			this.x = x;
			this.z = z;
		}
	}
}
