using System;

namespace Game
{
	/* Operations on the crew, GameState.crew {species, position}
	 */
	class CrewUtil
	{
		/* First character frame of each species (frames base .. base + 3) */
		private static readonly byte[] SPECIES_FRAMES = {0, 0, 4, 8, 12, 16, 20, 27};

		// e.g. "Catto pilot": texts species{n} and position{n}
		public static string GetName(byte species, byte position)
		{
			return ProgramState.language.GetText("crewName", ProgramState.language.GetText("species" + species), ProgramState.language.GetText("position" + position));
		}

		// The crew fidget: now and then one of them changes frame
		public static void Process()
		{
			// Only rolls below the slot count do anything. With 10 slots, about 1 call in 20
			// changes a frame.
			int slot = Random.Shared.Next(200);
			// Type 0 marks an empty slot, which never fidgets.
			if (slot < GameState.crew.GetLength(0) && GameState.crew[slot, Constant.CREW_KEY_TYPE] > 0)
				GameState.crewFrames[slot] = GetRandomFrame(GameState.crew[slot, Constant.CREW_KEY_TYPE]);
		}

		// Into the first free slot; false when the crew is full
		public static bool Add(byte species, byte position)
		{
			for (int i = 0; i < GameState.crew.GetLength(0); i++)
				if (GameState.crew[i, Constant.CREW_KEY_TYPE] == 0)
				{
					GameState.crew[i, Constant.CREW_KEY_TYPE] = species;
					GameState.crew[i, Constant.CREW_KEY_RANK] = position;
					GameState.crewFrames[i] = GetRandomFrame(species);
					return true;
				}
			return false;
		}

		public static void Remove(int slot)
		{
			// Type 0 is what marks the slot free for Add.
			GameState.crew[slot, Constant.CREW_KEY_TYPE] = GameState.crew[slot, Constant.CREW_KEY_RANK] = 0;
		}

		public static byte GetRandomFrame(byte species)
		{
			// A species past the table uses base 0. Species 3 has base 4, so frames 4..7.
			byte frame = species < SPECIES_FRAMES.Length ? SPECIES_FRAMES[species] : (byte) 0;
			return (byte) (frame + Random.Shared.Next(4));
		}

		public static byte GetPortraitFrame(byte species)
		{
			return species < SPECIES_FRAMES.Length ? SPECIES_FRAMES[species] : (byte) 0;
		}

		// The slot of the first crew member in that position, -1 if none
		public static int GetIndexOfType(byte position)
		{
			// Empty slots are skipped, because a cleared slot also has rank 0.
			for (int i = 0; i < GameState.crew.GetLength(0); i++)
				if (GameState.crew[i, Constant.CREW_KEY_TYPE] > 0 && GameState.crew[i, Constant.CREW_KEY_RANK] == position)
					return i;
			return -1;
		}

		// Billboard texture of a species in the 3d interior: 62 (species 1) .. 68 (doggo)
		public static int GetCrewTexture(byte species)
		{
			return 61 + species;
		}
	}
}
