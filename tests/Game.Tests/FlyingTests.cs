/*
 * Plays the cosmos map, the system view and the body view through GameDriver's full frames.
 * NewGame resets the shared static state, builds a four-system cosmos by hand and runs two frames.
 * Each test then presses keys or calls the utility classes directly, and asserts on GameState,
 * ProgramState and the drawn screen. In these tests zoom 1 is the cosmos map, 100 a system and 500
 * a body. Several tests wait with FramesUntil because flights, transitions and messages finish
 * over time rather than on the key.
 */
using System;
using Game;
using Xunit;

namespace Game.Tests
{
	public class FlyingTests
	{
		// A small cosmos built through the program's classes: Home (0) with a planet and a station, Eastia (1) east of it,
		// Wormia (2, a wormhole system) south of it and Lintor (3, the Lintorian system) east of Eastia
		private static GameDriver NewGame(byte transitions = 0)
		{
			var game = new GameDriver();
			WriteUtil.ResetGameState();
			// Neighbours are system indices: Home's e is 1 (Eastia) and its s is 2 (Wormia), and
			// Eastia points west back to 0 and east to 3. The fourth and fifth arguments are
			// cosmos x and z, which cosmosPosX takes on arrival.
			Game.System home = new Game.System("Home", 2, 0, 0, 0) { e = 1, s = 2 };
			// Types 3 and 7 are what AddPlanet and AddStation are later checked to produce. The
			// planet's 40 is the orbit radius the orbit test reads back.
			home.entities = new[] { new Entity("Home Prime", 3, 0, 40, 0), new Entity("Home station", 7, 0, 80, 180) };
			GameState.systems = new[] { home, new Game.System("Eastia", 2, 0, 4, 0) { w = 0, e = 3 }, new Game.System("Wormia", 3, 0, 0, 4) { n = 0 }, new Game.System("Lintor", 2, 0, 8, 0) { w = 1 } };
			GameState.systemCount = 4;
			GameState.lintorianSystem = 3;
			// -1 means none for these systems, while lintorianSystem 3 makes Lintor send its
			// welcome.
			GameState.beeboopSystem = GameState.grogSystem = -1;
			GameState.inSystem = 0;
			// -1 leaves the ship at no body, with nothing targeted or hovered.
			GameState.inEntity = GameState.targetEntity = GameState.hoveringSystemIndex = -1;
			GameState.cosmosPosX = GameState.cosmosPosZ = GameState.viewPanOffsetX = GameState.viewPanOffsetZ = 0;
			GameState.systemAvailable = true;
			GameState.panningView = GameState.transmissionsOpen = GameState.captainsLogOpen = false;
			// Zoom 1 starts on the cosmos map.
			GameState.zoom = GameState.targetZoom = GameState.lastZoom = 1;
			GameState.zoomReal = 1;
			GameState.perspective = GameState.lastPerspective = 0;
			// A full tank of 10; each jump between neighbours uses one.
			GameState.petroop = GameState.maxPetroop = 10;
			GameState.crew = new byte[6, 2];
			// Slot 0 is the captain, as in the bridge tests.
			GameState.crew[0, Constant.CREW_KEY_TYPE] = 1;
			GameState.crew[0, Constant.CREW_KEY_RANK] = 1;
			GameState.addons = new byte[6];
			GameState.inventory = new short[30, 2];
			GameState.shipComponents = new bool[4];
			GameState.transmissions.Clear();
			GameState.captainsLog.Clear();
			GameState.headline = null;
			GameState.shipCount = GameState.visitedSystems = 0;
			GameState.lastActiveTile = 0;
			// 0 skips the door cinematics so keys take effect at once; the door test passes 1.
			ProgramState.transitionCinematicsMode = transitions;
			ProgramState.mode = 5;
			ProgramState.typing = false;
			ProgramState.typedString = "";
			Sdars.Reset();
			// Two frames let Processor draw the map before any key.
			game.Frames(2);
			return game;
		}

		private static void Type(GameDriver game, string text)
		{
			// Each character is its own press of four frames.
			foreach (char c in text)
				game.Press(c);
		}

		[Fact]
		public void ArrowFliesToTheNeighbouringSystemWithPetroop()
		{
			var game = NewGame();
			Assert.Contains("Home", GameDriver.Screen());
			// Right follows Home's e to Eastia. The index and tank change on the key, but
			// systemAvailable stays false until the flight ends and cosmosPosX reaches 4.
			game.Press(ConsoleKey.RightArrow);
			Assert.Equal(1, GameState.inSystem);
			Assert.Equal(9, GameState.petroop);
			Assert.False(GameState.systemAvailable);
			game.FramesUntil(() => GameState.systemAvailable);
			Assert.Equal(4, GameState.cosmosPosX);
			Assert.Contains("Eastia", GameDriver.Screen());
			game.Press(ConsoleKey.UpArrow); // no system north of Eastia
			Assert.Equal(1, GameState.inSystem);
		}

		[Fact]
		public void EmptyTankKeepsTheShipWhereItIs()
		{
			var game = NewGame();
			// With an empty tank, a move with d leaves the ship at Home and sets a warning.
			GameState.petroop = 0;
			game.Press('d');
			Assert.Equal(0, GameState.inSystem);
			Assert.Equal(ProgramState.language.GetText("petroopEmpty"), ProgramState.warning);
		}

		[Fact]
		public void PanSearchByPartOfTheNameAndFlag()
		{
			var game = NewGame();
			// p opens panning, and h there starts a system search that is typed like any text.
			game.Press('p');
			Assert.True(GameState.panningView);
			game.Press('h');
			Assert.True(GameState.searchingForSystem && ProgramState.typing);
			// "ast" is part of Eastia, so Enter hovers system 1 and pans the view to its x, 4.
			Type(game, "ast");
			game.Press(ConsoleKey.Enter);
			Assert.False(ProgramState.typing);
			Assert.Equal(1, GameState.hoveringSystemIndex);
			Assert.Equal(4, GameState.viewPanOffsetX);
			// f flags the hovered system, which is drawn with the flag mark.
			game.Press('f');
			Assert.True(GameState.systems[1].flagged);
			Assert.Contains("> Eastia ⚑", GameDriver.Screen());
			game.Press('p');
			Assert.False(GameState.panningView);
		}

		[Fact]
		public void ShipSearchPrefersTheExactName()
		{
			var game = NewGame();
			// Both names contain "ann". The exact match Ann wins over Annabel although it comes
			// second, and a lowercase query still matches.
			GameState.transientSystemShips = new global::System.Collections.Generic.List<Ship> { new Ship { name = "Annabel" }, new Ship { name = "Ann" } };
			InterfaceUtil.InitialiseSearchForShip();
			Type(game, "ann");
			game.Press(ConsoleKey.Enter);
			Assert.Equal(1, GameState.selectedShip);
			InterfaceUtil.InitialiseSearchForShip();
			// "bel" fits only Annabel, so index 0 is chosen and Enter ends the search.
			Type(game, "bel");
			game.Press(ConsoleKey.Enter);
			Assert.Equal(0, GameState.selectedShip);
			Assert.False(GameState.searchingForShip);
		}

		[Fact]
		public void EscapeCancelsTyping()
		{
			var game = NewGame();
			game.Press('p');
			game.Press('h');
			Type(game, "home");
			// Escape drops both the typed text and the search.
			game.Press(ConsoleKey.Escape);
			Assert.False(ProgramState.typing || GameState.searchingForSystem);
			Assert.Equal("", ProgramState.typedString);
		}

		[Fact]
		public void FirstZoomIntoAnAlienSystemSendsItsWelcome()
		{
			var game = NewGame();
			// The ship is moved to Lintor by hand, at its x of 8, with two frames to take it in.
			GameState.inSystem = 3;
			GameState.cosmosPosX = 8;
			game.Frames(2);
			game.Press('i');
			Assert.Equal(100, GameState.zoom);
			Assert.True(GameState.systems[3].visited);
			Assert.Equal(ProgramState.language.GetText("lintorianWelcome"), TransmissionUtil.GetCurrent().text);
			Assert.Contains("Lintor", GameDriver.Screen());
			// Leaving and zooming in again adds no second transmission and counts the visit only
			// once.
			game.Press('o');
			game.Press('i');
			Assert.Single(GameState.transmissions);
			Assert.Equal(1, GameState.visitedSystems);
		}

		[Fact]
		public void WormholeNeedsTheGeneratorAndANipperBar()
		{
			var game = NewGame();
			GameState.inSystem = 2;
			GameState.cosmosPosZ = 4;
			// Lintor gets the same type as Wormia, as the wormhole's destination.
			GameState.systems[3].type = 3;
			game.Frames(2);
			// h is the wormhole key. Without the addon nothing happens, with it but no item 39 a
			// warning appears, and with one it jumps to Lintor, uses the item up and sets
			// hasWormholed.
			game.Press('h');
			Assert.Equal(2, GameState.inSystem); // no generator: the button is off
			GameState.addons[0] = 2;
			game.Press('h');
			Assert.Equal(ProgramState.language.GetText("wormholedNoNipperBar"), ProgramState.warning);
			InventoryUtil.Give(39);
			game.Press('h');
			Assert.Equal(3, GameState.inSystem);
			Assert.Equal(8, GameState.cosmosPosX);
			Assert.Equal(0, InventoryUtil.GetAmount(39));
			Assert.True(GameState.hasWormholed);
		}

		[Fact]
		public void SystemViewChoosesFliesToAndZoomsIntoABody()
		{
			var game = NewGame();
			// i zooms into Home's system view, where Down targets body 0 and Up body 1.
			game.Press('i');
			Assert.Equal(100, GameState.zoom);
			game.Press(ConsoleKey.DownArrow);
			Assert.Equal(0, GameState.targetEntity);
			game.Press(ConsoleKey.UpArrow);
			Assert.Equal(1, GameState.targetEntity);
			// f flags the targeted body, which is the station.
			game.Press('f');
			Assert.True(GameState.systems[0].entities[1].flagged);
			game.Press('p');
			Entity planet = GameState.systems[0].entities[0];
			// the body nearest the point under the brackets becomes the target, wherever the ship is
			GameState.systemRealX = GameState.systemPosX = -planet.x;
			GameState.systemRealZ = GameState.systemPosZ = -planet.z;
			GameState.systemVelocityX = GameState.systemVelocityZ = 0;
			// The pan point starts 8 west of the planet. Two right-arrow pans bring it close
			// enough that the planet becomes the nearest body.
			GameState.viewPanOffsetX = planet.x - 8;
			GameState.viewPanOffsetZ = planet.z;
			game.Press(ConsoleKey.RightArrow);
			game.Press(ConsoleKey.RightArrow);
			Assert.Equal(0, GameState.targetEntity);
			// Ending the pan keeps the planet targeted, and Up then targets the station.
			game.Press('p');
			Assert.False(GameState.panningView);
			game.Press(ConsoleKey.UpArrow);
			Entity station = GameState.systems[0].entities[1];
			GameState.systemRealX = GameState.systemPosX = station.x - 60; // west of the station: the flight heads east
			GameState.systemRealZ = GameState.systemPosZ = station.z;
			// g sets inEntity to the station at once and flies there. bodyAvailable turns true on
			// arrival, with the ship at the station's x.
			game.Press('g');
			Assert.Equal(1, GameState.inEntity);
			Assert.Contains("Home station", GameDriver.Screen());
			game.FramesUntil(() => GameState.bodyAvailable);
			Assert.Equal(station.x, GameState.systemPosX);
			// Zooming into the body starts from its last player position, so bodyPosX becomes 5
			// and the target zoom 500.
			station.lastPlayerX = 5;
			game.Press('i');
			Assert.Equal(500, GameState.targetZoom);
			Assert.Equal(5, GameState.bodyPosX);
			GameDriver.Screen();
			Assert.Equal('►', Graphics2D.screen[ProgramState.midScreenX, ProgramState.midScreenY].Character); // the heading in the body view's four steps
		}

		[Fact]
		public void AFirstLandingOnAPlanetIsOnItsSurface()
		{
			var game = NewGame();
			// Down targets the planet, g flies there and i lands. The first landing puts the
			// player's tile within the surface's editable width.
			game.Press('i');
			game.Press(ConsoleKey.DownArrow);
			game.Press('g');
			game.FramesUntil(() => GameState.bodyAvailable);
			game.Press('i');
			game.Frames(2);
			Assert.InRange(GameState.transientPlayerTileX, 0, GameState.systems[0].entities[0].GetEditableWidth() - 1);
		}

		[Fact]
		public void ZoomingOutOfASystemGoesBackToTheMap()
		{
			var game = NewGame();
			game.Press('i');
			game.Press('i'); // nothing reached yet: no body to zoom into
			Assert.Equal(100, GameState.zoom);
			// o returns to zoom 1 and clears the body.
			game.Press('o');
			Assert.Equal(1, GameState.zoom);
			Assert.Equal(-1, GameState.inEntity);
		}

		[Fact]
		public void OrbitsTurnAndTheFlightGoesOnInTheBackground()
		{
			NewGame();
			Game.System home = GameState.systems[0];
			Entity planet = home.entities[0];
			// One Tick places the planet on its orbit of radius 40, and four more change its
			// angle.
			home.Tick();
			Assert.Equal(40, Math.Round(Math.Sqrt(planet.x * planet.x + planet.z * planet.z)));
			int angle = planet.angle;
			for (int i = 0; i < 4; i++)
				home.Tick();
			Assert.NotEqual(angle, planet.angle);
			GameState.zoom = 100;
			GameState.inEntity = 0;
			// The ship is put 9 off the planet in both x and z, with the system view set directly
			// rather than through frames.
			GameState.systemPosX = planet.x - 9;
			GameState.systemPosZ = planet.z + 9;
			// A SystemProcessor with its own empty Input runs the flight alone; up to 200 calls 5
			// ms apart wait for the arrival.
			var processor = new SystemProcessor(new Input(), new Beeper());
			for (int i = 0; i < 200 && !GameState.bodyAvailable; i++)
			{
				processor.ProcessInBackground();
				global::System.Threading.Thread.Sleep(5);
			}
			Assert.True(GameState.bodyAvailable);
			Assert.Equal(planet.x, GameState.systemPosX);
		}

		[Fact]
		public void DoorsCloseThenTheRoomOpens()
		{
			var game = NewGame(1);
			// With transitions on, c starts the doors at stage 1. The perspective changes only
			// when the stage returns to 0, here to room 14.
			game.Press('c');
			Assert.Equal(1, ProgramState.transitionStage);
			Assert.Equal(0, GameState.perspective);
			game.FramesUntil(() => ProgramState.transitionStage == 0);
			Assert.Equal(1, GameState.perspective);
			Assert.Equal(14, GameState.room);
			// frames less than 10 ms apart (over a hundred a second) move the doors too
			var processor = new GameProcessor(game.input, new Beeper());
			// Transition to perspective 0 starts the doors again, and Process is called as fast as
			// it runs, for up to 5 seconds.
			GameUtil.Transition(GameState.zoom, 0);
			for (long end = ProgramUtil.GetMillis() + 5000; ProgramState.transitionStage != 0 && ProgramUtil.GetMillis() < end;)
				processor.Process();
			Assert.Equal(0, ProgramState.transitionStage);
			Assert.Equal(0, GameState.perspective);
		}

		[Fact]
		public void MessagesShowUntilTheirTimeRunsOutAndTheHeadlineTicks()
		{
			var game = NewGame();
			// Both texts are drawn, and the message then clears by itself, which FramesUntil waits
			// for.
			ProgramUtil.Message("Hello captain");
			GameState.headline = "Big news";
			string screen = GameDriver.Screen();
			Assert.Contains("Hello captain", screen);
			Assert.Contains("Big news", screen);
			game.FramesUntil(() => ProgramState.message == null);
			Assert.DoesNotContain("Hello captain", GameDriver.Screen());
		}

		[Fact]
		public void FunctionKeysToggleTheirSettingsAndF5Saves()
		{
			var game = NewGame();
			ProgramState.showDebug = false;
			game.Frames(30); // the menus slide in
			string zoomIn = ProgramState.language.GetText("sdarsZoomIn");
			Assert.Contains(zoomIn, GameDriver.Screen());
			bool debug = ProgramState.showDebug, ui = ProgramState.showUi;
			// F1 flips the debug line and F3 the menus. The debug line then shows the mode, zoom,
			// system, body and ship position.
			game.Press(ConsoleKey.F1);
			game.Press(ConsoleKey.F3);
			Assert.NotEqual(debug, ProgramState.showDebug);
			Assert.NotEqual(ui, ProgramState.showUi);
			string screen = GameDriver.Screen();
			Assert.DoesNotContain(zoomIn, screen); // the cosmos map's menus hidden
			Assert.Contains("mode 5 zoom 1 system 0 body -1 ship 0,0", screen);
			ProgramState.renderMode3d = 2;
			// F4 takes renderMode3d from 2 to 0.
			game.Press(ConsoleKey.F4);
			Assert.Equal(0, ProgramState.renderMode3d);
			// The cosmos name names the save file; the log entry, the flag and the transmission
			// are checked after reloading.
			GameState.cosmosName = "flyingtest";
			GameState.captainsLog.Add("kept");
			GameState.systems[1].flagged = true;
			TransmissionUtil.Send(0, "news");
			ProgramState.obfuscatePlayerData = false; // the option off: the save is written plain, and loads all the same
			game.Press(ConsoleKey.F5);
			// The save runs over frames and ends back in mode 5.
			game.FramesUntil(() => ProgramState.mode == 5);
			Assert.Contains("captainsLog", global::System.IO.File.ReadAllText(ReadUtil.GetPath("flyingtest")));
			GameState.captainsLog.Clear();
			GameState.transmissions.Clear();
			// After the in-memory log and transmissions are cleared, loading the first listed
			// cosmos brings back what was saved.
			ReadUtil.Load(ReadUtil.GetCosmosInfos()[0]);
			Assert.Equal("kept", GameState.captainsLog[0]);
			Assert.True(GameState.systems[1].flagged);
			Assert.Equal("news", TransmissionUtil.GetCurrent().text);
		}

		[Fact]
		public void TransmissionsBlinkUntilReadAndCanBeBrowsed()
		{
			var game = NewGame();
			TransmissionUtil.Send(0, "first");
			TransmissionUtil.Send(0, 1, "second");
			bool blinked = false, lit = false;
			// Over 40 frames the unread flag must be seen both off and on, so it blinks.
			for (int i = 0; i < 40; i++, game.Frame())
			{
				blinked |= !GameState.flashTransmission;
				lit |= GameState.flashTransmission;
			}
			Assert.True(blinked && lit);
			// r opens the list at the latest transmission and marks it seen; Ctrl with Up then
			// moves back to index 0.
			game.Press('r');
			Assert.True(GameState.transmissionsOpen);
			Assert.True(TransmissionUtil.GetCurrent().seen);
			Assert.Contains("second", GameDriver.Screen());
			game.Press(ConsoleKey.UpArrow, '\0', ConsoleModifiers.Control);
			Assert.Equal(0, GameState.transmissionIndex);
			Assert.Contains("first", GameDriver.Screen());
			// After closing, the flag is expected to be lit again.
			game.Press('r');
			Assert.False(GameState.transmissionsOpen);
			Assert.True(GameState.flashTransmission);
		}

		[Fact]
		public void CaptainsLogKeepsWhatIsTyped()
		{
			var game = NewGame();
			// The backtick opens the captain's log for typing. Enter saves the text prefixed with
			// the system name, and Enter again on empty text closes it.
			game.Press(ConsoleKey.Oem3, '`');
			Assert.True(GameState.captainsLogOpen && ProgramState.typing);
			Type(game, "hello");
			game.Press(ConsoleKey.Enter);
			Assert.EndsWith("Home: hello", GameState.captainsLog[0]);
			Assert.Contains("Home: hello", GameDriver.Screen());
			game.Press(ConsoleKey.Enter);
			Assert.False(GameState.captainsLogOpen || ProgramState.typing);
		}

		[Fact]
		public void TheCosmosClockRunsByItself()
		{
			var game = NewGame();
			long clock = GameState.cosmosClock;
			// The clock moves on frames alone, and by then the shooting star has a position.
			game.FramesUntil(() => GameState.cosmosClock > clock);
			Assert.NotEqual(0, GameState.shootingStarX);
		}

		[Fact]
		public void BountiesPickPiratesOnly()
		{
			NewGame();
			// The list starts with the neutral ship; 50 runs leave only the pirate, index 1.
			GameState.ships = new[] { new Ship { faction = FactionType.Neutral }, new Ship { faction = FactionType.Pirate } };
			GameState.shipCount = 2;
			GameState.bounties.Clear();
			GameState.bounties.Add(0);
			for (int i = 0; i < 50; i++)
				CosmosUtil.ProcessBounties();
			Assert.Equal(new[] { 1 }, GameState.bounties);
		}

		[Fact]
		public void KitsAddBodiesUntilTheSystemIsFull()
		{
			NewGame();
			// AddPlanet appends after the two bodies, at index 2. AddStation is called until it
			// returns -1 at MAX_ENTITIES, and AddPlanet is then refused too.
			Assert.Equal(2, SystemUtil.AddPlanet());
			Assert.Equal(3, GameState.systems[0].entities[2].type);
			while (SystemUtil.AddStation() > -1)
				Assert.Equal(7, GameState.systems[0].entities[GameState.systems[0].entities.Length - 1].type);
			Assert.Equal(SystemUtil.MAX_ENTITIES, GameState.systems[0].entities.Length);
			Assert.Equal(-1, SystemUtil.AddPlanet());
		}
	}
}
