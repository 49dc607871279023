/*
 * Holds the running game's state as public static fields, grouped by screen: cosmos, player,
 * views, maps, surface, menus, bridge, database and 3d interior. Any processor or renderer reads
 * and writes these fields directly, and a value stays until something resets it. Several fields
 * carry results between calls. Flood fills leave lastFilledX/Z and cancelFlood here, the events
 * processor clears headline when its time is up, and the database loader points
 * currentDatabasePage at the root page.
 */
using System.Collections.Generic;

namespace Game
{
	/* State of the game being played (and of the menu's background)
	 */
	class GameState
	{
		// Cosmos
		public static string cosmosName, desiredCosmosName, cosmosReadout, headline;
		public static bool doggos, unlimitedMode, cosmosNameJustUsed, justGenerated, displayMenuHelp;
		/// <summary>
		/// Starts as an empty array rather than null, so its length can be read and it can be
		/// looped over before any cosmos is listed.
		/// </summary>
		public static CosmosInfo[] cosmosInfos = new CosmosInfo[0];
		public static int highlightedCosmos;
		public static float windowScale;
		public static System menuSystem;
		public static Entity menuPlanet;
		public static System[] systems;
		/// <summary>
		/// DatabaseUtil.IsClassified censors a page while storyPoint is below the page's
		/// declassifying point: a page marked 3 stays censored at 2 and opens at 3.
		/// </summary>
		public static int systemCount, storyPoint, visitedSystems;
		public static int beeboopSystem, lintorianSystem, grogSystem;
		/// <summary>
		/// EventsProcessor clears a headline once cosmosClock reaches the clock it was first seen
		/// at plus HEADLINE_SECONDS; a headline first seen at 100 clears at 115.
		/// </summary>
		public static long cosmosClock;
		/// <summary>
		/// FloodFillUtil.Reset only increments this; the fills themselves never read it.
		/// </summary>
		public static int cosmosTick, activeTileTick, lastActiveTile, floodFillResets;
		public static ActiveTile[] activeTiles;
		public static bool activeTilesDirty, hasWormholed, suppliedMineFlag, suppliedRefineryFlag, boughtFlag;
		/// <summary>
		/// Allocated once with 1024 slots, and signCount is kept beside it instead of a growing
		/// list.
		/// </summary>
		public static Sign[] signs = new Sign[1024];
		public static int signCount;
		public static ShipParticle[] shipParticles = ParticleUtil.NewPool();
		public static Ship[] ships;
		public static int shipCount;
		public static List<int> bounties = new List<int>();
		public static List<Ship> transientSystemShips, transientBountyShips;
		public static int selectedShip, selectedOrder;

		// Player
		public static int chits, bankChits, bankTransactionSize = 1, fine;
		public static int petroop, maxPetroop, fuelConversionTicks;
		public static bool convertFuelToPetroop;
		public static short[,] inventory = new short[30, 2];
		/// <summary>
		/// Six crew slots, the same count as crewFrames and addons and as the crew slots 0 to 5 of
		/// InteriorMap.QUARTERS_MAP.
		/// </summary>
		public static byte[,] crew = new byte[6, 2];
		public static byte[] crewFrames = new byte[6];
		public static byte[] addons = new byte[6];
		public static byte[] collectibles = new byte[16];
		public static bool[] shipComponents = new bool[4];
		public static byte engineColour;
		public static Transmission conversation;
		public static bool conversationCanBeRecruited;
		public static byte conversationRecruitSpecies, conversationRecruitPosition;
		public static int jobIndex = -1;
		public static bool transmissionsOpen, captainsLogOpen, flashTransmission;
		public static long transmissionStaticUpdate;
		public static List<Transmission> transmissions = new List<Transmission>();
		public static int transmissionIndex;
		public static List<string> captainsLog = new List<string>();

		// Views and transitions
		public static byte perspective, lastPerspective, seekingPerspective;
		public static int zoom, lastZoom, targetZoom, seekingZoom;
		public static float zoomReal;
		public static byte room = 5, lastRoom, seekingRoom;
		public static int inSystem, inEntity, lastSystem, lastEntity;
		public static int tileFrame;
		public static byte cutsceneIndex, cutsceneFrame, cutsceneSlide;

		// Cosmos map
		public static int cosmosPosX, cosmosPosZ, viewPanOffsetX, viewPanOffsetZ;
		public static bool systemAvailable, panningView;
		public static int hoveringSystemIndex = -1;
		public static int wormholeTargetSystem = -1, wormholedFromSystem = -1, wormholeRipTicks;
		public static float galaxyAngle, lerpedGalaxyAngle, wormAngle, wormholeAngle, pulsarAngle;
		public static int shootingStarX;
		public static bool searchingForSystem, searchingForShip, placingSign;
		public static int placeSignInSystem, placeSignOnEntity, placeSignAtX, placeSignAtZ;

		// Star system
		public static int systemPosX, systemPosZ;
		public static float systemRealX, systemRealZ, systemVelocityX, systemVelocityZ;
		public static int targetEntity = -1;
		public static float centreScale;
		public static bool bodyAvailable, dampeners, parkingOrbit, shields;
		public static byte shipDirection;
		public static int smoothedShipAngle;

		// Body surface
		public static int bodyPosX, bodyPosZ, bodyCamPosX, bodyCamPosZ, lastBodyPosX, lastBodyPosY;
		public static bool flipSide, buildMenuOpen, bodyHasEnergyFunnel, bodyHasTerraformer;
		public static byte buildChoice, userInterface;
		public static int trackBuildTemplate = -1;
		public static short trackCargo = -1;
		public static int mineTick;
		public static int checkForSuperStructureX = -1, checkForSuperStructureZ = -1;
		public static byte transientGroundTile, transientGroundTileNorth, transientGroundTileEast, transientGroundTileSouth, transientGroundTileWest;
		public static byte transientAirTile, transientAirStatus, transientReflectionTile;
		public static int transientPlayerTileX, transientPlayerTileZ, transientReflectionX, transientReflectionZ;
		/// <summary>
		/// SearchYardForResource adds one for each tile it replaces and never resets this, so it
		/// must be zeroed before a search or the counts of earlier searches add up.
		/// </summary>
		public static short transientResourceCount;
		public static int pickedFromX, pickedFromZ, pickedFromX2, pickedFromZ2, pickedResource, pickedTileResult;
		/// <summary>
		/// FindLocationToPlace sets both to -1 before searching and sets them to the found tile on
		/// success, so -1 after a search means no free tile was reached.
		/// </summary>
		public static int lastFilledX = -1, lastFilledZ = -1;
		/// <summary>
		/// The flood fill sets cancelFlood but never clears it, so it stays true until something
		/// else resets it.
		/// </summary>
		public static bool cancelFlood;
		/// <summary>
		/// While these stay -1, cancelFlood can't be set, because Visit rejects negative
		/// coordinates before the comparison is reached.
		/// </summary>
		public static int cancelFloodOnX = -1, cancelFloodOnZ = -1;
		public static int energyFunnelAimSystem, energyFunnelAimEntity, energyFunnelDrawToX, energyFunnelFired, energyFunnelFiredPosX, energyFunnelFiredPosY;
		public static bool energyFunnelZoomedIn;

		// Rooms and menus
		public static ShopItem[] currentMenu;
		public static int menuChoice, cargoChoice, componentChoice, selectedCrewMember, lookingAtCollectible;
		public static int pickedUpCargo = -1;
		public static short showInfoForTile = -1, showInfoForCrew = -1;
		public static bool destructionSystemOn;
		public static int destructionCountdown, destructionCode;
		public static long lastCountdownTime;

		// Bridge
		public static byte bridgeInterface;
		public static long lastBridgeMessageTime = -1, lastFutonJoke;
		public static int encounterCountdown;
		public static bool drawEvasion, drawRamLines;
		public static short bridgeDrawOffsetX, bridgeDrawOffsetY;
		public static double evasionAngle;
		public static string bridgeChatLeft, bridgeChatRight;
		public static int bridgeChatLeftCrew = -1, bridgeChatRightCrew = -1;

		// Database
		public static DatabasePage currentDatabasePage;
		public static int databaseCursor, databaseIntroSequence, databaseIntroPositionX, databaseIntroPositionY;
		public static bool databaseCursoring;
		public static float databaseIntroScale, planet3dLightConeAngleX, planet3dLightConeAngleY;
		/// <summary>
		/// Stays null until Graphics2D.RefreshDatabaseFade allocates it as 58 by 34 and fills it
		/// with true.
		/// </summary>
		public static bool[,] databaseFadeImage;
		/// <summary>
		/// Draw3dPlanet divides this by 8, so the land bands move one step for every 8 units.
		/// </summary>
		public static int planet3dAngleY;
		public static object databasePlanet3dRles, pirateDatabasePlanet3dRles;

		// 3D interior
		public static Map3D spaceStationMap;
		public static short[,] wall3dTiles;
		public static byte[,] floor3dTiles, ceiling3dTiles, texture3dTiles;
		public static Entity3D[] entities3d;
		public static int entityCount3d, tileCount3d, alphaShardIndex;
		public static bool recalculating3dGeometry, magic;
		public static int player3dX, player3dZ, player3dLookingAtX = -1, player3dLookingAtZ = -1;
		public static byte player3dDirection;
		public static short moveToWaypoint = -1, seekingWaypoint = -1;
		public static double camera3dX, camera3dY, camera3dZ, camera3dAngleY;
		public static double fov, fovOverlap, doubleFov;
		public static double animatedFlatSampleU, animatedFlatSampleV;
	}
}
