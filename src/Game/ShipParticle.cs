namespace Game
{
	/* An engine or explosion particle on a body's surface, in tile coordinates; free when life is 0
	 */
	class ShipParticle
	{
		public float x, z, velocityX, velocityZ;
		public int life;
		public byte colour;
	}
}
