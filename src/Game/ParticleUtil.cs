/*
 * Keeps the particles in a fixed pool of reused objects. NewPool builds the pool and Reset frees
 * every slot at once. The emitters claim free slots through Emit. ProcessShipParticle advances one
 * particle per call, so the caller must run it over the pool each tick for particles to move and
 * expire. When no slot is free, a new particle is dropped.
 */
using System;

namespace Game
{
	/* The particles on a body's surface (GameState.shipParticles, a fixed pool; a particle with life 0 is free)
	 */
	class ParticleUtil
	{
		private const int POOL_SIZE = 128;
		private static readonly Random random = new Random();

		public static ShipParticle[] NewPool()
		{
			ShipParticle[] pool = new ShipParticle[POOL_SIZE];
			for (int i = 0; i < POOL_SIZE; i++)
				pool[i] = new ShipParticle();
			return pool;
		}

		public static void Reset()
		{
			foreach (ShipParticle particle in GameState.shipParticles)
				particle.life = 0;
		}

		// A burst in every direction from the tile
		public static void Explode(int tileX, int tileZ, int colour)
		{
			// Sixteen particles with an X speed of -1 to 1, a Z speed of -0.5 to 0.5 and a life of
			// 8 to 15 ticks.
			for (int i = 0; i < 16; i++)
				Emit(tileX, tileZ, (float) (random.NextDouble() * 2 - 1), (float) (random.NextDouble() - 0.5), 8 + random.Next(8), (byte) colour);
		}

		// A few specks of dirt thrown up around the tile
		public static void Dig(int tileX, int tileZ, int colour)
		{
			for (int i = 0; i < 2; i++)
				Emit(tileX, tileZ, (float) (random.NextDouble() - 0.5), -(float) random.NextDouble() * 0.5f, 3 + random.Next(4), (byte) colour);
		}

		// Exhaust left behind the moving ship, against its heading
		public static void EmitShipParticle(int count, int tileX, int tileZ, int life, byte colour)
		{
			// Direction 1 or 3 pushes X by -0.5 or 0.5, and 2 or 0 pushes Z by -0.25 or 0.25. A
			// life of 20 gives 1 + (20 + 0..9) / 5 in integer division, so 5 or 6 ticks.
			float backX = GameState.shipDirection == 1 ? -0.5f : GameState.shipDirection == 3 ? 0.5f : 0;
			float backZ = GameState.shipDirection == 2 ? -0.25f : GameState.shipDirection == 0 ? 0.25f : 0;
			for (int i = 0; i < count; i++)
				Emit(tileX, tileZ, backX + (float) (random.NextDouble() - 0.5) * 0.4f, backZ + (float) (random.NextDouble() - 0.5) * 0.2f, 1 + (life + random.Next(10)) / 5, colour);
		}

		public static void ProcessShipParticle(ShipParticle particle)
		{
			if (particle.life <= 0)
				return;
			particle.x += particle.velocityX;
			particle.z += particle.velocityZ;
			// Speed falls to 85% each tick, so 1.0 becomes 0.85 and then 0.72.
			particle.velocityX *= 0.85f;
			particle.velocityZ *= 0.85f;
			particle.life--;
		}

		private static void Emit(int tileX, int tileZ, float velocityX, float velocityZ, int life, byte colour)
		{
			foreach (ShipParticle particle in GameState.shipParticles)
				if (particle.life <= 0)
				{
					particle.x = tileX;
					particle.z = tileZ;
					particle.velocityX = velocityX;
					particle.velocityZ = velocityZ;
					particle.life = life;
					particle.colour = colour;
					return;
				}
		}
	}
}
