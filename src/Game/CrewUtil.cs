using System;

namespace Game
{
	/* Operations on the crew, GameState.crew {species, position}
	 */
	class CrewUtil
	{
		/* First character frame of each species (frames base .. base + 3) */
		private static readonly byte[] SPECIES_FRAMES = {0, 0, 4, 8, 12, 16, 20, 27};

		public static string GetName(byte species, byte position)
		{
			throw new NotImplementedException();
		}

		public static void Process()
		{
			throw new NotImplementedException();
		}

		public static bool Add(byte species, byte position)
		{
			throw new NotImplementedException();
		}

		public static void Remove(int slot)
		{
			throw new NotImplementedException();
		}

		public static byte GetRandomFrame(byte species)
		{
			byte frame = species < SPECIES_FRAMES.Length ? SPECIES_FRAMES[species] : (byte) 0;
			return (byte) (frame + Random.Shared.Next(4));
		}

		public static byte GetPortraitFrame(byte species)
		{
			throw new NotImplementedException();
		}

		public static int GetIndexOfType(byte position)
		{
			throw new NotImplementedException();
		}

		public static int GetCrewTexture(byte species)
		{
			throw new NotImplementedException();
		}
	}
}
