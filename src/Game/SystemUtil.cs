using System;

namespace Game
{
	/* Operations on a star system
	 */
	class SystemUtil
	{
		public static void Flag(System system)
		{
			system.flagged = !system.flagged;
		}

		// Dark (1), wormhole (3) and the other star-less systems (7) have no sun
		public static bool HasSun(System system)
		{
			return system.type != 1 && system.type != 3 && system.type != 7;
		}

		public const int MAX_ENTITIES = 12;
		private static readonly Random random = new Random();

		// A hive (205) on a random free tile of the body's surface
		public static void SpawnHive(System system, Entity entity)
		{
			// Up to 100 random tries. If none finds ground under passable air, no hive is placed
			// and the caller is not told.
			for (int i = 0; i < 100; i++)
			{
				int x = random.Next(entity.GetWidth()), z = random.Next(entity.GetEditableDepth());
				if (entity.GetGroundRaw(x, z) != 0 && TileUtil.IsPassable(entity.GetAirRaw(x, z)))
				{
					entity.SetAirRaw(x, z, 205);
					return;
				}
			}
		}

		// A cloud of spores (13) drifts into the system
		public static void AddSpores(System system)
		{
			// The result of Add is dropped, so in a full system the spores simply do not appear.
			Add(system, new Entity(ProgramState.language.GetText("spores"), EntityType.SporeType, 0, 40 + random.Next(150), random.Next(360)));
		}

		// A planet kit makes a barren planet in the current system; its index, or -1 when the system is full
		public static int AddPlanet()
		{
			Entity planet = new Entity(LanguageUtil.GenerateUnknownName(), EntityType.PlanetType, 0, 40 + random.Next(150), random.Next(360));
			CosmosGenerator.GenerateBarrenPlanetMap(planet, false, false, 10, 30, false);
			return Add(PlayerUtil.GetCurrentSystem(), planet);
		}

		// A station kit makes a station (floor 104 walled with 218 above and below) with a petroop pump
		public static int AddStation()
		{
			Entity station = new Entity(PlayerUtil.GetCurrentSystem().name + " " + ProgramState.language.GetText("station"), EntityType.StationType, 0, 40 + random.Next(150), random.Next(360));
			for (int x = 0; x < station.GetWidth(); x++)
				for (int z = 0; z < station.GetEditableDepth(); z++)
				{
					station.SetGroundRaw(x, z, 104);
					// Only the first and last rows get 218; the rows between are empty air.
					station.SetAirRaw(x, z, z == 0 || z == station.GetEditableDepth() - 1 ? (byte) 218 : (byte) 0);
				}
			CosmosGenerator.GeneratePlanetPetroopStation(station, false);
			return Add(PlayerUtil.GetCurrentSystem(), station);
		}

		/// <summary>
		/// The array grows by one and existing bodies keep their indices, so stored indices such as
		/// targetEntity stay valid. At MAX_ENTITIES the new entity is discarded and -1 is returned.
		/// </summary>
		private static int Add(System system, Entity entity)
		{
			int count = system.entities.Length;
			if (count >= MAX_ENTITIES)
				return -1;
			Entity[] entities = new Entity[count + 1];
			Array.Copy(system.entities, entities, count);
			entities[count] = entity;
			system.entities = entities;
			return count;
		}
	}
}
