using System;

namespace Game
{
	/* The tutorial (ProgramState.mode 7): its typewriter prompt, and its own small world in GameState, which follows
	 * TutorialState so that the game's views draw it
	 */
	class TutorialUtil
	{
		// What the build menu's choices build: 0 yard, 1 road, 2 conduit, 3 mine
		public static readonly byte[] BUILDS = { 109, 104, 196, 105 };
		/// <summary>
		/// ORE is both the shop's item and the air tile lying on the yard. Chits are 100 plus
		/// ORE_PRICE for each ore sold.
		/// </summary>
		private const byte MINERAL = 2, OBSTACLE = 218, DWELLING = 121, GOODS = 128, ORE = 2, ORE_PRICE = 10;
		// The squares that stages 10 (conduits), 12 (road) and 16 (yard) build on, in order
		private static readonly sbyte[][] SQUARES = {
			new sbyte[] { -15, 2, -14, 2, -13, 2 },
			new sbyte[] { -11, 2, -10, 2, -9, 2 },
			new sbyte[] { -12, 1, -13, 1, -13, 0, -12, 0, -11, 0, -11, 1 }
		};

		// Resets the tutorial and makes its world: a system of a minor planet (start), a planet with a mineral and a station,
		// goods in cargo slot 6; then shows the first prompt
		public static void Start()
		{
			Language language = ProgramState.language;
			WriteUtil.ResetGameState();
			// Every tutorial field is zeroed here, so a restart begins at stage 0 with the ship on
			// entity 0.
			TutorialState.stage = TutorialState.subStage = TutorialState.shipDirection = TutorialState.buildMenuChoice = 0;
			TutorialState.upPresses = TutorialState.downPresses = TutorialState.leftPresses = TutorialState.rightPresses = 0;
			TutorialState.gridX = TutorialState.gridY = TutorialState.cargoChoice = 0;
			TutorialState.bodyPosX = TutorialState.bodyPosZ = TutorialState.targetEntity = TutorialState.inEntity = 0;
			TutorialState.systemPosX = 0;
			// (0, 32) is where the minor planet is placed, so the ship starts on it.
			TutorialState.systemPosZ = 32;
			System system = new System(language.GetText("tutorialSystem"), 2, 0, 0, 0);
			// The order is fixed: Update reads entities[1] as the planet, and the ship starts in
			// entity 0.
			system.entities = new Entity[] {
				MakeBody(language.GetText("tutorialMinorPlanet"), EntityType.RocksType, 0, 32, 98),
				MakeBody(language.GetText("tutorialPlanet"), EntityType.PlanetType, -32, -12, 99),
				MakeBody(language.GetText("tutorialStation"), EntityType.StationType, 32, 16, 104)
			};
			GameState.systems = new System[] { system };
			GameState.systemCount = 1;
			GameState.inSystem = 0;
			// The base that Update adds sales to.
			GameState.chits = 100;
			// The scrapyard lists only ORE. DrawShop shows a negative price as "-".
			GameState.currentMenu = new ShopItem[] { new ShopItem(ORE, -1, ORE_PRICE) };
			CosmosGenerator.GenerateRocksMap(system.entities[0]);
			Entity planet = system.entities[1];
			// The mineral is the square of stages 6 and 9. The dwelling is the target of stage 13.
			SetGround(planet, -12, 2, MINERAL);
			SetAir(planet, -9, 3, DWELLING);
			Sdars.Reset();
			// Update runs last so that GameState already shows stage 0 on the first frame.
			Prompt(language.GetText("tutorialPrompt0"));
			ProgramState.mode = 7;
			Update();
		}

		private static Entity MakeBody(string name, byte type, int x, int z, byte ground)
		{
			// The distance from (0, 0), rounded: the planet at (-32, -12) gets 34, and the station
			// at (32, 16) gets 36.
			Entity entity = new Entity(name, type, 0, (int) Math.Round(Math.Sqrt(x * x + z * z)), 0);
			entity.x = x;
			entity.z = z;
			// Raw indices over the whole width and editable depth. Update puts unbuilt squares
			// back to 99, the planet's ground here.
			for (int i = 0; i < entity.GetWidth(); i++)
				for (int j = 0; j < entity.GetEditableDepth(); j++)
					entity.SetGroundRaw(i, j, ground);
			return entity;
		}

		public static void Prompt(string text)
		{
			TutorialState.prompt = text;
			// A new prompt types out from its first character.
			TutorialState.promptCharacters = 0;
		}

		// One more character of the prompt shows
		public static void TickPrompt(int midScreenX)
		{
			// Stops at the prompt's length, leaving the prompt fully shown.
			if (TutorialState.promptCharacters < TutorialState.prompt.Length)
				TutorialState.promptCharacters++;
		}

		// After each frame: what the stage shows (surface, system, cargo bay, scrapyard), where the ship is, and what is built,
		// beamed down, collected and sold so far
		public static void Update()
		{
			byte stage = TutorialState.stage, subStage = TutorialState.subStage;
			// The stages shown in the system view.
			bool system = stage == 4 || stage == 5 || stage == 20 || stage == 21;
			GameState.perspective = (byte) (stage == 15 || stage == 24 || stage == 25 ? 1 : 0);
			GameState.room = (byte) (stage == 15 ? 14 : 6);
			// The renderer shows the system view only below CLOSE_POD_ZOOM, so the body stages sit
			// exactly on it.
			GameState.zoom = GameState.targetZoom = system ? 100 : Constant.CLOSE_POD_ZOOM;
			GameState.inEntity = GameState.lastEntity = TutorialState.inEntity;
			GameState.targetEntity = system ? TutorialState.targetEntity : TutorialState.inEntity;
			Entity entity = GameState.systems[0].entities[TutorialState.inEntity];
			GameState.bodyAvailable = system && TutorialState.systemPosX == entity.x && TutorialState.systemPosZ == entity.z;
			GameState.systemRealX = GameState.systemPosX = TutorialState.systemPosX;
			GameState.systemRealZ = GameState.systemPosZ = TutorialState.systemPosZ;
			// The system view takes three times the tutorial direction, so 2 becomes 6.
			GameState.shipDirection = (byte) (system ? TutorialState.shipDirection * 3 : TutorialState.shipDirection);
			// Offset moves the tutorial position onto the body. DrawTarget works from
			// TutorialState, without it.
			GameState.bodyPosX = GameState.bodyCamPosX = TutorialState.bodyPosX + Offset(entity);
			GameState.bodyPosZ = GameState.bodyCamPosZ = TutorialState.bodyPosZ;
			GameState.buildChoice = TutorialState.buildMenuChoice;
			// Matches the stages where the renderer draws the build menu.
			GameState.buildMenuOpen = stage >= 8 && stage <= 12 || stage == 16;
			GameState.cargoChoice = TutorialState.cargoChoice;
			Entity planet = GameState.systems[0].entities[1];
			// All of this follows from stage and subStage alone, so any stage rebuilds the same
			// world. The mine stands on the mineral after stage 9, and the obstacle at (-11, 2)
			// stays until stage 11 is passed.
			SetAir(planet, -12, 2, stage > 9 ? (byte) 105 : (byte) 0);
			SetAir(planet, -11, 2, stage > 11 ? (byte) 0 : OBSTACLE);
			for (int i = 0; i < 3; i++)
			{
				// At stage 10, subStage 2, the first two conduits stand and the third is the
				// target.
				SetGround(planet, SQUARES[0][i * 2], SQUARES[0][i * 2 + 1], Built(10, i) ? BUILDS[2] : (byte) 99);
				SetGround(planet, SQUARES[1][i * 2], SQUARES[1][i * 2 + 1], Built(12, i) ? BUILDS[1] : (byte) 99);
			}
			for (int i = 0; i < 6; i++)
			{
				SetGround(planet, SQUARES[2][i * 2], SQUARES[2][i * 2 + 1], Built(16, i) ? BUILDS[0] : (byte) 99);
				// Ore lies on the yard only during stages 17 and 18. From stage 19 it is in cargo
				// slot 0.
				SetAir(planet, SQUARES[2][i * 2], SQUARES[2][i * 2 + 1], stage == 17 || stage == 18 ? ORE : (byte) 0);
			}
			GameState.inventory[6, 0] = GOODS;
			GameState.inventory[6, 1] = (short) (stage > 15 ? 0 : 6);
			// Stage 24 sells one ore per subStage. SubStage 2 leaves 4 ore and 120 chits; after
			// the stage, 0 ore and 160 chits.
			int sold = stage > 24 ? 6 : stage == 24 ? subStage : 0;
			GameState.inventory[0, 0] = ORE;
			GameState.inventory[0, 1] = (short) (stage > 18 ? 6 - sold : 0);
			GameState.chits = 100 + sold * ORE_PRICE;
			GameState.menuChoice = 0;
		}

		// The square that the stage asks the ship to go to, or null
		public static sbyte[] GetTarget()
		{
			switch (TutorialState.stage)
			{
				case 6: case 9: return new sbyte[] { -12, 2 };
				case 11: return new sbyte[] { -11, 2 };
				case 10: case 12: case 16:
					sbyte[] squares = SQUARES[TutorialState.stage == 10 ? 0 : TutorialState.stage == 12 ? 1 : 2];
					// subStage must stay below the list's square count (3, or 6 for stage 16), or
					// the index runs past the array.
					return new sbyte[] { squares[TutorialState.subStage * 2], squares[TutorialState.subStage * 2 + 1] };
				case 13: return new sbyte[] { -9, 3 };
				case 22: return new sbyte[] { 2, 0 };
				default: return null;
			}
		}

		// The body position that a tutorial position is drawn at: a flippable body's side spans -width..-1
		public static int Offset(Entity entity)
		{
			// Integer division rounds toward zero, so an editable width of 65 gives -32.
			return entity.CanFlip() ? -entity.GetEditableWidth() / 2 : 0;
		}

		private static bool Built(byte stage, int square)
		{
			// A square counts once its stage has passed, or once the stage's subStage has gone
			// beyond it.
			return TutorialState.stage > stage || TutorialState.stage == stage && TutorialState.subStage > square;
		}

		private static void SetGround(Entity entity, int x, int z, byte tile)
		{
			// Tutorial z is centred on the editable depth: with a depth of 32, z 2 is row 18.
			entity.SetGround(EntityUtil.GetTileX(entity, x + Offset(entity)), z + entity.GetEditableDepth() / 2, tile);
		}

		private static void SetAir(Entity entity, int x, int z, byte tile)
		{
			entity.SetAir(EntityUtil.GetTileX(entity, x + Offset(entity)), z + entity.GetEditableDepth() / 2, tile);
		}
	}
}
