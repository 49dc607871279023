using System;

namespace Game
{
	/* The particles on a body's surface (GameState.shipParticles)
	 */
	class ParticleUtil
	{
		public static void Reset()
		{
			throw new NotImplementedException();
		}

		public static void Explode(int tileX, int tileZ, int colour)
		{
			throw new NotImplementedException();
		}

		public static void Dig(int tileX, int tileZ, int colour)
		{
			throw new NotImplementedException();
		}

		public static void EmitShipParticle(int count, int tileX, int tileZ, int life, byte colour)
		{
			throw new NotImplementedException();
		}

		public static void ProcessShipParticle(ShipParticle particle)
		{
			throw new NotImplementedException();
		}
	}
}
