namespace Game
{
	/* Constants and data tables of the game
	 */
	class Constant
	{
		// Numbers and angles
		public const int INT_ZERO = 0;
		public const byte ZERO = 0;
		/// <summary>
		/// Same value as DEGS_TO_RADS, written as a literal; either converts degrees to radians.
		/// </summary>
		public const double DEGREES_TO_RAD = 0.017453292519943295;
		public const double DEGS_TO_RADS = global::System.Math.PI / 180;
		/// <summary>
		/// Inverse of DEGS_TO_RADS: one radian is about 57.2958 degrees.
		/// </summary>
		public const double RADS_TO_DEGS = 180 / global::System.Math.PI;

		// Views, rooms and menus
		public const byte MENU_DEFAULT = 0;
		public const byte ROOM_SHIP_DEFAULT = 5;
		public const byte DECKPLATE_ROOM = 5;
		public const int HALF_MILE = 500;
		public const int CLOSE_POD_ZOOM = 500;
		/// <summary>
		/// Interface ids are 0 to 2 and must stay distinct.
		/// </summary>
		public const byte VIEW_INTERFACE = 0, ACTIONS_INTERFACE = 1, ORDER_INTERFACE = 2;
		public const int ENGINEERING_MENU_ADDON_OFFSET = 4;
		public const int ENGINEERING_MENU_MAX = 9;

		// System types without a sun
		public const byte CIVILISATION = 1, ORBITAL_SERVICES = 3, SPACE_STATION = 7;

		// Entity types as the engineering room names them
		public const byte INT_TYPE_SHIP_STAT = 1, INT_TYPE_SHIP_FTR = 2, INT_TYPE_SHIP_WLD = 3, INT_TYPE_SHIP_STA = 4, INT_TYPE_SHIP_SHT = 12;

		// Tiles
		public const byte TILE_PL_SYSTEM = 214;
		/// <summary>
		/// Tile 145 is also the first addon in SHIP_FACTORY_MENU and the last row of
		/// OLD_PARTS_LOOT_TABLE.
		/// </summary>
		public const byte EXT_TYPE_SHIP_STA_HP = 145;
		/// <summary>
		/// Tile 130 also appears in OLD_PARTS_LOOT_TABLE, in build and destroy costs, and in the
		/// cosmos drive repair.
		/// </summary>
		public const byte EXT_TYPE_CONSUMABLE_PETRO = 130;
		public const int EXT_TYPE_COLLECTIBLE_DEFAULT = 240;
		public const byte BOUNTY_COMPLETE_TOKEN = 236;
		public const byte DRENGELUS_SEEDS = 207;
		public const byte INERT_DRENGELUS = 208;
		public const byte CRYSTALLISED_HEART = 219;
		public const byte CRYSTALLISED_HUSK = 220;
		public const byte GUTTELUS_COLLECTIBLE = 254;

		// Petroop
		public const int CONSUME_PETROTALL = 10;
		public const int PETRO_MAXIMUM = 25;

		// Crew: columns of GameState.crew, and the crew actions
		public const int CREW_KEY_TYPE = 0, CREW_KEY_RANK = 1;
		public const int HOST_ADDON_UNINSTALL = 5, HOST_FUEL_TO_PETROOP_TOGGLE = 6, TRACTOR = 7;
		public const int JAMMERS = 9, SCANNERS = 10, BATTERING_RAMS = 11, THRUSTERS = 12, VIDEROD_THRUSTERS = 13, FUTON_LAUNCHERS = 14,
			WEAPON_ARRAY = 15, GRAVITY_CONTROLS = 16, INERTIA_CONTROLS = 17, SELF_DESTRUCT_SYSTEM = 19;

		// Actions each crew position can perform (1 cosmos navigation, 2 system navigation, 3 body manoeuvring, 4 engineering,
		// 5 fitting, 6 fuel conversion, 7 beaming up, 8 telepopping, 9-17 and 19 bridge systems, 18 deconstruction, 20 building, 21 mining)
		public static readonly byte[][] CREW_ACTION_MAP = {
			new byte[] {},
			new byte[] {1, 2, 3, 4, 5, 6, 7, 8, 10, 14, 18, 19, 20, 21},
			new byte[] {1, 2, 3, 12, 13, 16, 17},
			new byte[] {4, 5, 6},
			new byte[] {7, 10},
			new byte[] {7, 8, 18},
			new byte[] {},
			new byte[] {18, 20, 21},
			new byte[] {11, 14, 15},
			new byte[] {9, 10},
			new byte[] {1, 2, 3, 11, 12, 13},
			new byte[] {9, 11, 14, 15},
			new byte[] {},
			new byte[] {5, 8, 20}
		};

		// Oracots asked by a recruit, by crew position
		public static readonly int[] RECRUIT_ORACOTS = {0, 0, 5, 5, 5, 5, 0, 8, 8, 8, 12, 12, 0, 10};

		// Bridge
		public const int SHIP_HAILER = 2;
		public const long STATIC_LENGTH = 500;
		public const long BRIDGE_XMISSION_IDLE_TIME = 20000;
		public const long ENCOUNTER_TICK = 50;
		public const long CLOUDS_TICK = 200;
		public const long NO_SPAM_PERIOD = 5000;
		public const int ENCOUNTER_LENGTH = 5;
		public const int INITIAL_SELF_DESTRUCT_COUNTDOWN = 30;
		public const byte DRENGELUS_SHIELD_TIMER = 20;
		public const int PRIME_DIRECTIVE_BREACH_FINE = 5000;
		/// <summary>
		/// BASIC_COST is the commission price of the first SHIP_FACTORY_MENU entry.
		/// </summary>
		public const int PIRATE_COST = 15000, ISKELBIAN_COST = 5000, BASIC_COST = 10000;
		public const int NAVIGATION_ORDER = 0, EVADE_ORDER = 1;
		public const byte HOLDING_ACTION = 6; // an other captain's ship staying in a system: the bounty board can mark it (6 or 7)
		public const byte DOGGO_PORTRAIT = 27, COOKIE_CUTTER_PORTRAIT = 0;
		/// <summary>
		/// Loot tables hold cumulative bounds within this range, so each tile's chance is its bound
		/// minus the row above. In MATERIAL_LOOT_TABLE, tile 3 gets 50 - 30 = 20 of 100.
		/// </summary>
		public const int ORE_ROLL_RANGE = 100;
		public const int ORE_GATHERS_PER_LOAD = 3;

		// {tile, most per gather, cumulative upper bound of the roll}
		public static readonly int[,] MATERIAL_LOOT_TABLE = {
			{2, 5, 30}, {3, 5, 50}, {4, 4, 65}, {5, 4, 75}, {6, 3, 84}, {7, 3, 90}, {8, 2, 95}, {12, 2, 99}
		};

		// {tile, cumulative upper bound of random(100)}
		public static readonly int[,] OLD_PARTS_LOOT_TABLE = {
			{128, 30}, {129, 50}, {130, 65}, {131, 75}, {138, 85}, {139, 93}, {140, 98}, {145, 100}
		};

		// Building on bodies
		public static readonly BuildTemplate[] BUILD_MENU = {
			new BuildTemplate(109, new byte[,] {{128, 1}}),
			new BuildTemplate(192, new byte[,] {{128, 1}}),
			new BuildTemplate(196, new byte[,] {{128, 1}}),
			new BuildTemplate(105, new byte[,] {{128, 2}}),
			new BuildTemplate(106, new byte[,] {{128, 2}, {129, 1}}),
			new BuildTemplate(107, new byte[,] {{128, 3}, {130, 1}}),
			new BuildTemplate(108, new byte[,] {{128, 3}, {131, 1}}),
			new BuildTemplate(110, new byte[,] {{132, 2}}),
			new BuildTemplate(111, new byte[,] {{128, 2}, {132, 1}}),
			new BuildTemplate(157, new byte[,] {{128, 2}, {138, 1}}),
			new BuildTemplate(112, new byte[,] {{128, 2}}),
			new BuildTemplate(113, new byte[,] {{128, 2}, {133, 1}}),
			new BuildTemplate(117, new byte[,] {{128, 2}, {133, 2}}),
			new BuildTemplate(121, new byte[,] {{128, 3}, {134, 1}}),
			new BuildTemplate(124, new byte[,] {{128, 3}, {137, 1}}),
			new BuildTemplate(94, new byte[,] {{96, 2}}),
			new BuildTemplate(122, new byte[,] {{135, 2}}),
			new BuildTemplate(123, new byte[,] {{136, 2}}),
			new BuildTemplate(125, new byte[,] {{144, 1}})
		};

		// Refunds for switched-off machines, which the build menu does not hold
		public static readonly BuildTemplate[] DESTROY_TEMPLATES = {
			new BuildTemplate(86, new byte[,] {{128, 2}, {133, 2}}),
			new BuildTemplate(87, new byte[,] {{128, 2}, {133, 1}}),
			new BuildTemplate(88, new byte[,] {{128, 2}}),
			new BuildTemplate(89, new byte[,] {{128, 2}}),
			new BuildTemplate(90, new byte[,] {{128, 2}, {129, 1}}),
			new BuildTemplate(91, new byte[,] {{128, 3}, {130, 1}}),
			new BuildTemplate(92, new byte[,] {{128, 3}, {131, 1}})
		};

		/// <summary>
		/// A 0 by 2 array has no material rows but keeps the two-column {tile, count} shape of the
		/// other templates, so a plan costs nothing.
		/// </summary>
		public static readonly BuildTemplate PLAN_BUILD_TEMPLATE = new BuildTemplate(239, new byte[0, 2]);

		// Repairs of the ship components: 0 cosmos drive, 1 system drive, 2 communications, 3 telepopper
		public static readonly BuildTemplate[] REPAIR_MENU = {
			new BuildTemplate(0, new byte[,] {{139, 2}, {130, 1}}),
			new BuildTemplate(0, new byte[,] {{139, 1}, {140, 1}}),
			new BuildTemplate(0, new byte[,] {{141, 2}}),
			new BuildTemplate(0, new byte[,] {{140, 2}, {141, 1}})
		};

		// Ship factory: a ship to commission (buy price), or addons to install (buy price -1)
		public static readonly ShopItem[] SHIP_FACTORY_MENU = {
			new ShopItem(235, BASIC_COST, -1),
			new ShopItem(145, -1, -1),
			new ShopItem(146, -1, -1),
			new ShopItem(147, -1, -1),
			new ShopItem(148, -1, -1),
			new ShopItem(149, -1, -1),
			new ShopItem(150, -1, -1),
			new ShopItem(151, -1, -1),
			new ShopItem(152, -1, -1),
			new ShopItem(153, -1, -1)
		};

		// Jobs offered in bars: {species, speech key, tile, quantity, reward, rating raised}
		public static readonly WorkOrder[] WORK_TYPES = {
			new WorkOrder(1, "workSpeech0", 96, 10, 500, 1),
			new WorkOrder(2, "workSpeech1", 18, 5, 400, 2),
			new WorkOrder(3, "workSpeech2", 19, 5, 600, 0),
			new WorkOrder(4, "workSpeech3", 21, 5, 700, 1),
			new WorkOrder(1, "workSpeech4", 128, 4, 800, 2),
			new WorkOrder(2, "workSpeech5", 33, 6, 900, 0)
		};

		// Option keys of the options menu, by platform
		public static readonly string[] LINUX_OPTIONS = {
			"language", "autosave", "playerDataObfuscated", "transitionCinematicsMode", "uiAnimation", "drawBackgroundEntities",
			"beeper", "beeperVolume", "refreshLinuxWindowOnDraw", "musicMode", "musicVolume", "neutralInterfaceColour",
			"actionInterfaceColour", "highlightCharacterMode", "fog", "renderMode", "simple3dEntities"
		};
		/// <summary>
		/// Keys are in a different order on each platform, so an index is only valid within its own
		/// list. For example, "autosave" is index 1 on Linux but 2 here. This list adds forceQwerty
		/// and fullScreen and lacks refreshLinuxWindowOnDraw.
		/// </summary>
		public static readonly string[] WINDOWS_OPTIONS = {
			"language", "forceQwerty", "autosave", "playerDataObfuscated", "transitionCinematicsMode", "uiAnimation",
			"drawBackgroundEntities", "beeper", "beeperVolume", "musicMode", "musicVolume", "neutralInterfaceColour",
			"actionInterfaceColour", "highlightCharacterMode", "fog", "renderMode", "simple3dEntities", "fullScreen"
		};
		/// <summary>
		/// This is the Linux list without refreshLinuxWindowOnDraw, with fullScreen added at the
		/// end.
		/// </summary>
		public static readonly string[] UNITY_OPTIONS = {
			"language", "autosave", "playerDataObfuscated", "transitionCinematicsMode", "uiAnimation", "drawBackgroundEntities",
			"beeper", "beeperVolume", "musicMode", "musicVolume", "neutralInterfaceColour", "actionInterfaceColour",
			"highlightCharacterMode", "fog", "renderMode", "simple3dEntities", "fullScreen"
		};

		// 3D
		public const short TRANSPARENT_3D = -1;
		/// <summary>
		/// int.MaxValue as infinity. Adding to it in an unchecked context wraps to a negative
		/// number.
		/// </summary>
		public const int INFINITY_3D = int.MaxValue;
		public const int WORLD_UNIT_SIZE = 8;
		/// <summary>
		/// Same value as WORLD_UNIT_SIZE, stored as a double.
		/// </summary>
		public const double MAX_FLAT_DIST = 8;
		public const double FLAT_RENDER_COMPENSATION = 0;
		public const int MAX_SHARD_HEIGHT = 240;
		public const int RECURSION_LIMIT = 2000;
		// Drawn with the left pixel as the fore colour, so the lit half is the left one
		public const char WHITE_SQUARE = '█', TOP_HALF_BLOCK = '▀', RIGHT_HALF_BLOCK = '▌';
		// By detail index: 8 top-left = top-right, 4 bottom-left = bottom-right, 2 top-left = bottom-left, 1 top-right = bottom-right
		public const string ANTI_ALIAS_DETAIL_3D_CHARACTERS = "▘▘▌▌▘▘▙▙▀▜▛█▀▜██";
		/// <summary>
		/// DITHER_PATTERN is 4 rows of 2, so DITHER_HEIGHT sizes its first dimension and
		/// DITHER_WIDTH its second. Changing either one means reshaping the array.
		/// </summary>
		public const int DITHER_WIDTH = 2, DITHER_HEIGHT = 4;
		/// <summary>
		/// Half of the 8 cells are set. The first row is fully on and the last fully off.
		/// </summary>
		public static readonly bool[,] DITHER_PATTERN = {
			{true, true}, {true, false}, {false, true}, {false, false}
		};
	}
}
