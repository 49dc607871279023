/*
 * Builds a whole new game into GameState in a fixed order. It lays out a 10 × 10 grid of systems,
 * then picks the special systems, whose indices and types AddBodies reads. Next it fills each
 * system with bodies and their maps, scatters hidden items over the finished surfaces, adds the
 * other ships, and last starts the player beside body 0 of system 0. One shared Random, reseeded
 * on each call, drives every choice. Progress lines go into a 12-line ring, newest first, which
 * Log writes under a lock so that GetMessages can be read while generation runs.
 */
using System;
using System.Collections.Generic;

namespace Game
{
	/* Makes whole cosmoses (on the generation thread, logging to GetMessages) and the maps of their bodies
	 */
	class CosmosGenerator
	{
		public const int COSMOS_WIDTH = 10, SYSTEM_SPACING = 20, SHIP_COUNT = 64;
		/// <summary>
		/// GetRandomName joins these syllables into names.
		/// </summary>
		private static readonly string[] SYLLABLES = {"ka", "lo", "mi", "zor", "ta", "ven", "qu", "ar", "ix", "ul", "po", "ne", "ra", "si", "dor", "bel", "gan", "tu", "re", "yo", "fa", "nox", "xi", "ost", "el", "mur"};
		private static readonly string[] NUMERALS = {"I", "II", "III", "IV", "V", "VI", "VII", "VIII"};
		private static readonly byte[] BODY_TYPES = {3, 3, 3, 2, 2, 1, 4, 12};
		private static readonly byte[] SHIP_FACTIONS = {0, 1, 2, 2, 2, 3, 5, 5};
		private static Random random = new Random();
		/// <summary>
		/// The newest line is at index 0, and Log pushes older ones down until they drop off the
		/// end.
		/// </summary>
		private static readonly string[] messages = new string[12];
		/// <summary>
		/// Names handed out by UniqueName in the current cosmos. The fixed names set later, such as
		/// Grog and Lintor, do not pass through this set.
		/// </summary>
		private static readonly HashSet<string> usedNames = new HashSet<string>();

		public static string GetRandomName()
		{
			string name = "";
			// Two or three syllables, with the first letter in upper case. For example, "ka" +
			// "zor" gives "Kazor".
			for (int i = 2 + random.Next(2); i > 0; i--)
				name += SYLLABLES[random.Next(SYLLABLES.Length)];
			return char.ToUpperInvariant(name[0]) + name.Substring(1);
		}

		// A whole new game in GameState: systems, bodies, special places, ships and the player's start
		public static void GenerateCosmos(string name, bool doggos)
		{
			// The Random, the log, the name set and the game state are all reset before anything
			// is built, so nothing carries over from an earlier cosmos.
			random = new Random();
			Array.Clear(messages);
			usedNames.Clear();
			WriteUtil.ResetGameState();
			GameState.cosmosName = name;
			GameState.doggos = doggos;
			int count = COSMOS_WIDTH * COSMOS_WIDTH;
			Log(ProgramState.language.GetText("logSystems", count));
			GameState.systems = new System[count];
			GameState.systemCount = count;
			// Grid cells in index order with the centre first: system 0 is home
			int[] cellOf = new int[count];
			for (int i = 0; i < count; i++)
				cellOf[i] = i;
			// The centre is 10/2·10 + 10/2 = 55. Swapping cells 0 and 55 puts system 0 in the
			// middle of the grid and system 55 in the corner cell 0.
			int centre = COSMOS_WIDTH / 2 * COSMOS_WIDTH + COSMOS_WIDTH / 2;
			cellOf[0] = centre;
			cellOf[centre] = 0;
			// indexOf is the inverse of cellOf: for each grid cell it gives the system index
			// there. The neighbour links need it because index and cell differ for the two swapped
			// systems.
			int[] indexOf = new int[count];
			for (int i = 0; i < count; i++)
				indexOf[cellOf[i]] = i;
			for (int i = 0; i < count; i++)
			{
				int gridX = cellOf[i] % COSMOS_WIDTH, gridZ = cellOf[i] / COSMOS_WIDTH;
				// Position is (grid − 5) · 20 plus a jitter of −5..5, so coordinates run from −105
				// to 85. The home system lands near (0, 0). One system in five gets 1 to 3 as the
				// third argument, and the rest get 0.
				System system = new System(UniqueName(), RandomSystemType(), random.Next(5) == 0 ? (byte) (1 + random.Next(3)) : (byte) 0,
					(gridX - COSMOS_WIDTH / 2) * SYSTEM_SPACING + random.Next(-5, 6), (gridZ - COSMOS_WIDTH / 2) * SYSTEM_SPACING + random.Next(-5, 6));
				// A system on the grid edge gets −1 on that side. For example, home sits at cell
				// 55, so its north is indexOf[45] = 45, and system 45's south is indexOf[55] = 0.
				system.n = gridZ > 0 ? indexOf[cellOf[i] - COSMOS_WIDTH] : -1;
				system.s = gridZ < COSMOS_WIDTH - 1 ? indexOf[cellOf[i] + COSMOS_WIDTH] : -1;
				system.w = gridX > 0 ? indexOf[cellOf[i] - 1] : -1;
				system.e = gridX < COSMOS_WIDTH - 1 ? indexOf[cellOf[i] + 1] : -1;
				GameState.systems[i] = system;
			}
			// This must come after the positions are set, because Grog is chosen by distance. It
			// must also come before AddBodies, which checks the special indices and the system
			// types.
			ChooseSpecialSystems();
			for (int i = 0; i < count; i++)
			{
				if (i % 10 == 0)
					Log(ProgramState.language.GetText("logBodies", GameState.systems[i].name));
				AddBodies(i, doggos);
			}
			AddHiddenThings();
			Log(ProgramState.language.GetText("logShips", SHIP_COUNT));
			AddShips(doggos);
			StartPlayer(doggos);
			// Stations include the ones turned into ports, and both counts feed the readout shown
			// after generation.
			int bodies = 0, stations = 0;
			foreach (System system in GameState.systems)
				foreach (Entity entity in system.entities)
				{
					bodies++;
					if (entity.type == EntityType.StationType)
						stations++;
				}
			GameState.cosmosReadout = ProgramState.language.GetText("generationReadoutTitle") + "<br/>" + ProgramState.language.GetText("readout", name, count, bodies, stations, SHIP_COUNT);
		}

		public static void Log(string message)
		{
			lock (messages)
			{
				// Everything shifts down one place, overwriting the oldest line, and the new
				// message goes in at index 0.
				Array.Copy(messages, 0, messages, 1, messages.Length - 1);
				messages[0] = message;
			}
		}

		private static string UniqueName()
		{
			string name = GetRandomName();
			// HashSet.Add returns false for a name already used, so the loop draws again until it
			// gets a new one.
			while (!usedNames.Add(name))
				name = GetRandomName();
			return name;
		}

		// Mostly stars (2); some dark (1), star-less (7) and dim (17) systems
		private static byte RandomSystemType()
		{
			// A roll of 20 gives type 1 with chance 2/20, type 7 with 1/20, type 17 with 2/20, and
			// type 2 with the remaining 15/20.
			int roll = random.Next(20);
			return roll < 2 ? (byte) 1 : roll < 3 ? (byte) 7 : roll < 5 ? (byte) 17 : (byte) 2;
		}

		// Home (0) and the alien systems are stars; Grog is as far from home as the cosmos goes; four wormhole systems
		private static void ChooseSpecialSystems()
		{
			System[] systems = GameState.systems;
			// Starting at 1 keeps home out of the search. The farthest system is measured as |x| +
			// |z| from the origin, and a tie keeps the lower index.
			int grog = 1;
			for (int i = 1; i < systems.Length; i++)
				if (Math.Abs(systems[i].x) + Math.Abs(systems[i].z) > Math.Abs(systems[grog].x) + Math.Abs(systems[grog].z))
					grog = i;
			GameState.grogSystem = grog;
			// Grog is set before these draws, so RandomOtherSystem already excludes it. Lintor is
			// chosen before the Beeboop system, so that draw excludes Lintor too.
			GameState.lintorianSystem = RandomOtherSystem();
			GameState.beeboopSystem = RandomOtherSystem();
			systems[0].type = systems[grog].type = systems[GameState.lintorianSystem].type = systems[GameState.beeboopSystem].type = 2;
			systems[0].name = GameState.doggos ? "Doggus" : "Cattus";
			systems[GameState.lintorianSystem].name = "Lintor";
			systems[grog].name = "Grog";
			// Four draws each turn another ordinary system into type 3. RandomOtherSystem skips
			// systems already of type 3, so the four are distinct.
			for (int i = 0; i < 4; i++)
				systems[RandomOtherSystem()].type = 3;
		}

		private static int RandomOtherSystem()
		{
			// The draw is redrawn until it is not home, not one of the three named special
			// systems, and not already of type 3.
			while (true)
			{
				int index = 1 + random.Next(GameState.systems.Length - 1);
				if (index != GameState.grogSystem && index != GameState.lintorianSystem && index != GameState.beeboopSystem && GameState.systems[index].type != 3)
					return index;
			}
		}

		private static void AddBodies(int index, bool doggos)
		{
			System system = GameState.systems[index];
			List<Entity> entities = new List<Entity>();
			// Each body is placed farther out than the one before. For example, a special world
			// sits at 45, Grog's two planets at 45 and 65, and each random body 15 to 34 beyond
			// the last.
			int distance = 25;
			if (index == 0)
				entities.Add(MakeBody(doggos ? "Doggus Prime" : "Cattus Prime", EntityType.PlanetType, distance += 20, true));
			else if (index == GameState.lintorianSystem)
				entities.Add(MakeBody("Lintor Prime", EntityType.PlanetType, distance += 20, true));
			else if (index == GameState.beeboopSystem)
				entities.Add(MakeBody("Beep bop", EntityType.PlanetType, distance += 20, true));
			else if (index == GameState.grogSystem)
				foreach (string grog in new[] {"Grog α", "Grog ß"})
				{
					Entity planet = MakeBody(grog, EntityType.PlanetType, distance += 20, false);
					// Each Grog planet gets three tiles 216, placed where PlaceOnFreeGround finds
					// room.
					for (int i = 0; i < 3; i++)
						PlaceOnFreeGround(planet, 216);
					entities.Add(planet);
				}
			bool lit = system.type == 2 || system.type == 17;
			// Lit systems (types 2 and 17) roll up to 5 extra bodies and dark ones up to 2. Adding
			// stops once the distance reaches 170.
			for (int i = random.Next(lit ? 6 : 3); i > 0 && distance < 170; i--)
				entities.Add(MakeBody(system.name + " " + NUMERALS[entities.Count], BODY_TYPES[random.Next(BODY_TYPES.Length)], distance += 15 + random.Next(20), false));
			// Home always has a station, at the fixed distance 60, which does not advance the
			// distance. Other lit systems get one with chance 4/10, placed 15 beyond the last
			// body. One in four of those becomes a port with subType 1.
			if (index == 0 || (lit && random.Next(10) < 4))
			{
				Entity station = MakeBody(system.name + " station", EntityType.StationType, index == 0 ? 60 : distance += 15, false);
				if (index != 0 && random.Next(4) == 0)
				{
					station.subType = 1;
					station.name = system.name + " port";
				}
				entities.Add(station);
			}
			if (index != 0 && random.Next(25) == 0)
				entities.Add(new Entity("Guttelus", EntityType.GuttelusType, 0, 50 + random.Next(140), random.Next(36) * 10, true, 3, 4, 100));
			if (index != 0 && random.Next(25) == 0)
				entities.Add(new Entity("Drengelus", EntityType.DrengelusType, 0, 50 + random.Next(140), random.Next(36) * 10, false, 20, 100, (short) (random.Next(9975) + 25)));
			// Turning each distance and angle into x and z puts angle 0 straight along +z. For
			// example, distance 45 at angle 90 gives (45, 0).
			system.entities = entities.ToArray();
			foreach (Entity entity in system.entities)
			{
				entity.x = (int) Math.Round(entity.distance * Math.Sin(entity.angle * Math.PI / 180));
				entity.z = (int) Math.Round(entity.distance * Math.Cos(entity.angle * Math.PI / 180));
			}
		}

		// A body of the given type at a random angle, with the maps its type needs
		private static Entity MakeBody(string name, byte type, int distance, bool homely)
		{
			Entity entity = new Entity(name, type, (byte) random.Next(4), distance, random.Next(360));
			// A homely body always has an atmosphere. Any other body gets one with even chance,
			// but the branches below for stations and the default case switch it off.
			bool atmosphere = homely || random.Next(2) == 0;
			switch (type)
			{
				case EntityType.RocksType:
					GenerateRocksMap(entity);
					break;
				case EntityType.PlanetType:
					// Homely planets, and a third of the others, become water worlds with 8 to 20
					// islands. The rest are barren, with 10 to 30 features and life only if they
					// have an atmosphere (chance 1/3). One in five of the barren ones also gets
					// lava fields.
					if (homely || random.Next(3) == 0)
						GenerateWaterWorldPlanetMap(entity, atmosphere, homely || random.Next(2) == 0, 8, 20);
					else
						GenerateBarrenPlanetMap(entity, atmosphere, atmosphere && random.Next(3) == 0, 10, 30, random.Next(5) == 0);
					if (random.Next(4) == 0)
						GeneratePlanetPetroopStation(entity, false);
					break;
				case EntityType.GasGiantType:
					// A gas giant's ground is 0 everywhere apart from 10 to 29 patches of 93.
					FillMap(entity, 0, true);
					for (int i = 10 + random.Next(20); i > 0; i--)
						AddBlob(entity, 93, 0, 2 + random.Next(6));
					break;
				case EntityType.StationType:
					entity.subType = 0;
					FillMap(entity, 104, false);
					// Air 218 runs along the first and last rows of the station's map.
					for (int x = 0; x < entity.GetWidth(); x++)
					{
						entity.SetAirRaw(x, 0, 218);
						entity.SetAirRaw(x, entity.GetEditableDepth() - 1, 218);
					}
					GeneratePlanetPetroopStation(entity, false);
					atmosphere = false;
					break;
				default:
					// Every other body type is barren and airless. Moons get 2 to 12 features, and
					// the rest get 2 to 6.
					GenerateBarrenPlanetMap(entity, false, false, 2, type == EntityType.MoonType ? 12 : 6, false);
					atmosphere = false;
					break;
			}
			if (atmosphere)
				GenerateSkyMap(entity, (byte) (16 + random.Next(type == EntityType.GasGiantType ? 96 : 48)));
			return entity;
		}

		// Crashed ships, hives, the collectibles (253 at a pirate port) and the star ignition device on rocks in a dark system
		private static void AddHiddenThings()
		{
			List<Entity> surfaces = new List<Entity>();
			// Surfaces from home and the three named special systems are left out. Only bodies
			// with a map that are not stations are kept, and those are the ones that can receive
			// the collectibles.
			for (int i = 1; i < GameState.systems.Length; i++)
				if (i != GameState.lintorianSystem && i != GameState.beeboopSystem && i != GameState.grogSystem)
					foreach (Entity entity in GameState.systems[i].entities)
						if (entity.GetWidth() > 0 && entity.type != EntityType.StationType)
						{
							surfaces.Add(entity);
							if (random.Next(8) == 0)
								PlaceOnFreeGround(entity, 235);
							// A clear tile of 15 means the planet has an atmosphere. Only such
							// planets can get tile 205, with chance 1/12.
							if (entity.type == EntityType.PlanetType && entity.GetClearTile() == 15 && random.Next(12) == 0)
								PlaceOnFreeGround(entity, 205);
						}
			// Tiles 240 to 255 except 253 are placed on random surfaces, which makes 15
			// collectibles. Several can land on the same body.
			for (int collectible = Constant.EXT_TYPE_COLLECTIBLE_DEFAULT; collectible <= 255; collectible++)
				if (collectible != 253)
					PlaceOnFreeGround(surfaces[random.Next(surfaces.Count)], (byte) collectible);
			Entity port = null;
			foreach (System system in GameState.systems)
				port ??= Array.Find(system.entities, entity => EntityUtil.IsPiratePort(system, entity));
			// If no pirate port was found, random stations are drawn from eligible systems until
			// one exists. The chosen station is then made a port with subType 1.
			while (port == null)
				port = Array.Find(GameState.systems[RandomOtherSystem()].entities, entity => entity.type == EntityType.StationType);
			port.subType = 1;
			PlaceOnFreeGround(port, 253);
			System dark = GameState.systems[RandomOtherSystem()];
			// A random eligible system is made dark (type 1). If it has no rocks, a rocks body is
			// made at distance 180 and appended to its bodies.
			dark.type = 1;
			Entity rocks = Array.Find(dark.entities, entity => entity.type == EntityType.RocksType);
			if (rocks == null)
			{
				rocks = MakeBody(dark.name + " rocks", EntityType.RocksType, 180, false);
				rocks.x = (int) Math.Round(rocks.distance * Math.Sin(rocks.angle * Math.PI / 180));
				rocks.z = (int) Math.Round(rocks.distance * Math.Cos(rocks.angle * Math.PI / 180));
				dark.entities = new List<Entity>(dark.entities) { rocks }.ToArray();
			}
			// Ground 98 and air 211 are written at tile (32, 16) of the rocks.
			rocks.SetGround(32, 16, 98);
			rocks.SetAir(32, 16, 211);
		}

		// Other captains' ships, each somewhere with a round of navigation orders
		private static void AddShips(bool doggos)
		{
			// The array holds 128 slots, but shipCount starts at 64, so the slots from 64 up stay
			// empty.
			GameState.ships = new Ship[2 * SHIP_COUNT]; // room for the ships the player commissions
			GameState.shipCount = SHIP_COUNT;
			for (int i = 0; i < SHIP_COUNT; i++)
			{
				System home = GameState.systems[random.Next(GameState.systems.Length)];
				Ship ship = new Ship {name = "The " + UniqueName(), faction = SHIP_FACTIONS[random.Next(SHIP_FACTIONS.Length)], species = (byte) (1 + random.Next(7)), cosmosX = home.x, cosmosZ = home.z, active = true, currentAction = Constant.HOLDING_ACTION};
				// Each ship gets 1 to 3 navigation orders, each to a random system, in the form
				// {system, −1, 0, 0, NAVIGATION_ORDER}.
				for (int order = 1 + random.Next(3); order > 0; order--)
					ship.orders.Add(new[] {random.Next(GameState.systems.Length), -1, 0, 0, Constant.NAVIGATION_ORDER});
				GameState.ships[i] = ship;
			}
		}

		// At home, in the system view beside the home world, with a crew of the chosen species
		private static void StartPlayer(bool doggos)
		{
			byte species = doggos ? CrewSpecies.Doggo : (byte) 1;
			CrewUtil.Add(species, 1);
			CrewUtil.Add(species, 2);
			CrewUtil.Add(species, 3);
			// Cargo slot 0 starts with 10 of tile 138.
			GameState.inventory[0, 0] = 138;
			GameState.inventory[0, 1] = 10;
			GameState.chits = 1000;
			GameState.petroop = GameState.maxPetroop = 10;
			GameState.perspective = 0;
			GameState.room = Constant.ROOM_SHIP_DEFAULT;
			GameState.zoom = GameState.targetZoom = 100;
			GameState.zoomReal = 100;
			GameState.inSystem = GameState.lastSystem = 0;
			GameState.inEntity = GameState.targetEntity = GameState.lastEntity = 0;
			GameState.cosmosPosX = GameState.systems[0].x;
			GameState.cosmosPosZ = GameState.systems[0].z;
			GameState.systemAvailable = true;
			GameState.systems[0].visited = true;
			GameState.visitedSystems = 1;
			// Entity 0 of system 0 is the homely prime world, since AddBodies adds it before any
			// other body in the home system.
			Entity home = GameState.systems[0].entities[0];
			GameState.systemRealX = GameState.systemPosX = home.x;
			GameState.systemRealZ = GameState.systemPosZ = home.z;
			GameState.centreScale = 1;
			StoryProcessor.Send(StoryConstant.LOOKING_FOR_STATION);
		}

		// Bare ground with min to max ore deposits and as many loose raw materials; hot: lava fields too
		public static void GenerateBarrenPlanetMap(Entity entity, bool atmosphere, bool life, int minFeatures, int maxFeatures, bool hot)
		{
			// Ground 99 is used for planets and 98 for every other type. Ore blobs only cover this
			// bare ground.
			byte bare = entity.type == EntityType.PlanetType ? (byte) 99 : (byte) 98;
			FillMap(entity, bare, atmosphere);
			// The feature count is between min and max, both included. Each feature adds an ore
			// patch (tiles 2 to 14, radius 1 to 4) and one loose tile of 2 to 14 on free ground.
			int features = random.Next(minFeatures, maxFeatures + 1);
			for (int i = 0; i < features; i++)
			{
				AddBlob(entity, (byte) random.Next(2, 15), bare, 1 + random.Next(4));
				PlaceOnFreeGround(entity, (byte) random.Next(2, 15));
			}
			if (hot)
				for (int i = 0; i < features; i++)
					AddBlob(entity, 20, bare, 2 + random.Next(6));
			if (life)
				AddLife(entity, bare, features);
		}

		// Water (1) with min to max islands (99) and their shores (102)
		public static void GenerateWaterWorldPlanetMap(Entity entity, bool atmosphere, bool life, int minIslands, int maxIslands)
		{
			FillMap(entity, 1, atmosphere);
			int islands = random.Next(minIslands, maxIslands + 1);
			for (int i = 0; i < islands; i++)
				AddBlob(entity, 99, 1, 3 + random.Next(10));
			// A single pass turns water next to land into shore (102). A shore tile is no longer
			// 99, so it does not spread the shore further, and every shore is one tile wide.
			for (int x = 0; x < entity.GetWidth(); x++)
				for (int z = 0; z < entity.GetEditableDepth(); z++)
					if (entity.GetGroundRaw(x, z) == 1 && (entity.GetGround(x - 1, z) == 99 || entity.GetGround(x + 1, z) == 99 || entity.GetGround(x, z - 1) == 99 || entity.GetGround(x, z + 1) == 99))
						entity.SetGroundRaw(x, z, 102);
			if (life)
				AddLife(entity, 99, islands);
		}

		// A petroop pump (126) on free dry ground
		public static void GeneratePlanetPetroopStation(Entity entity, bool withYard)
		{
			PlaceOnFreeGround(entity, 126);
		}

		// Clouds (202) in the sky layer, each tile with the chance density / 256
		public static void GenerateSkyMap(Entity entity, byte density)
		{
			for (int x = 0; x < entity.GetWidth(); x++)
				for (int z = 0; z < entity.GetEditableDepth(); z++)
					entity.SetSkyRaw(x, z, random.Next(256) < density ? (byte) 202 : (byte) 0);
		}

		// Space (0) with patches of rock (98), ore in them and loose raw materials on them
		public static void GenerateRocksMap(Entity entity)
		{
			FillMap(entity, 0, false);
			// 12 to 23 rock patches of radius 1 to 4 are laid over the empty space.
			for (int i = 12 + random.Next(12); i > 0; i--)
				AddBlob(entity, 98, 0, 1 + random.Next(4));
			for (int i = 2 + random.Next(6); i > 0; i--)
			{
				AddBlob(entity, (byte) random.Next(2, 15), 98, 1 + random.Next(2));
				PlaceOnFreeGround(entity, (byte) random.Next(2, 15));
			}
		}

		// The generation log, newest first (12 lines)
		public static string[] GetMessages()
		{
			// This returns the same array that Log shifts under its lock, not a copy.
			return messages;
		}

		private static void FillMap(Entity entity, byte ground, bool atmosphere)
		{
			// The clear tile is 15 with an atmosphere and 0 without one. Every air cell starts as
			// this tile, and PlaceOnFreeGround treats it as free.
			entity.clearTile = atmosphere ? (byte) 15 : (byte) 0;
			for (int x = 0; x < entity.GetWidth(); x++)
				for (int z = 0; z < entity.GetEditableDepth(); z++)
				{
					entity.SetGroundRaw(x, z, ground);
					entity.SetAirRaw(x, z, entity.clearTile);
					entity.SetSkyRaw(x, z, 0);
				}
		}

		// A round patch of tile at a random place, over the tiles that are onlyOn
		private static void AddBlob(Entity entity, byte tile, byte onlyOn, int radius)
		{
			int centreX = random.Next(entity.GetWidth()), centreZ = random.Next(entity.GetEditableDepth());
			for (int x = -radius; x <= radius; x++)
				for (int z = -radius; z <= radius; z++)
					if (x * x + z * z <= radius * radius && entity.GetGround(centreX + x, centreZ + z) == onlyOn)
						entity.SetGround(centreX + x, centreZ + z, tile);
		}

		// Grass (100) and forest (101) on the given ground
		private static void AddLife(Entity entity, byte onlyOn, int count)
		{
			for (int i = 0; i < count; i++)
			{
				AddBlob(entity, 100, onlyOn, 2 + random.Next(6));
				AddBlob(entity, 101, onlyOn, 1 + random.Next(4));
			}
		}

		private static void PlaceOnFreeGround(Entity entity, byte tile)
		{
			// After 1000 failed random picks the tile is simply not placed. Ground 0, 1 and 102
			// never qualify, so on a gas giant only its 93 patches can take a tile.
			for (int tries = 0; tries < 1000; tries++)
			{
				int x = random.Next(entity.GetWidth()), z = random.Next(entity.GetEditableDepth());
				byte ground = entity.GetGroundRaw(x, z);
				if (ground != 0 && ground != 1 && ground != 102 && entity.GetAirRaw(x, z) == entity.GetClearTile())
				{
					entity.SetAirRaw(x, z, tile);
					return;
				}
			}
		}
	}
}
