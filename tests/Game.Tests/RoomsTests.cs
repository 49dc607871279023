/*
 * Tests the ship's rooms reached from the deck: the cargo bay (room 14), engineering (15),
 * quarters (16), readyroom (17) and database (0). InRoom builds a minimal two-system state from
 * scratch and places the player on the room's waypoint. AboveRocks puts the view over the rock
 * field, so actions on a body's tiles have a target. Draw runs the Renderer once, so each room's
 * drawing runs with the state a test set up, while key presses change the static GameState that
 * the asserts read.
 */
using System;
using Game;
using Xunit;

namespace Game.Tests
{
	public class RoomsTests
	{
		// A fresh game state: the ship away from home, by a field of rocks (entity 1), a catto captain aboard, at the room's waypoint
		private static GameDriver InRoom(byte room)
		{
			var game = new GameDriver();
			game.ToMenu();
			WriteUtil.ResetGameState();
			// Home is system 0, and the Away system 1 holds the planet and the rocks; with
			// inSystem and inEntity both 1, the ship is by the rocks.
			var system = new Game.System("Away", 2, 0, 1, 0);
			system.entities = new Entity[] { new Entity("Planet", 3, 0, 10, 0), new Entity("Rocks", 1, 0, 20, 0) };
			GameState.systems = new Game.System[] { new Game.System("Home", 2, 0, 0, 0), system };
			GameState.systemCount = 2;
			GameState.inSystem = GameState.inEntity = 1;
			GameState.zoom = 100;
			GameState.crew[0, 0] = 1;
			GameState.crew[0, 1] = 1;
			GameState.perspective = GameState.lastPerspective = 1;
			GameState.room = room;
			InteriorUtil.SetUp3DInterior();
			// Waypoints per room: 14 uses 10, 15 uses 19, 16 uses 15, 17 uses 4, and any other
			// room, here the database, uses 13.
			InteriorUtil.PutPlayerOnWaypoint(room == 14 ? 10 : room == 15 ? 19 : room == 16 ? 15 : room == 17 ? 4 : 13);
			ProgramState.transitionCinematicsMode = 0;
			ProgramState.mode = 5;
			ProgramUtil.ResetAutosave();
			Graphics2D.RefreshDatabaseFade();
			game.Frames(2);
			return game;
		}

		// Above the rocks' surface: the player's tile is (32, 16)
		private static Entity AboveRocks()
		{
			// Zoom 500 with a body position of (0, 0) is what places the player's tile at (32,
			// 16).
			GameState.zoom = 500;
			GameState.bodyPosX = GameState.bodyPosZ = 0;
			return GameState.systems[1].entities[1];
		}

		private static void Draw()
		{
			// A new Renderer on each call, so no renderer instance state carries over between
			// calls.
			new Renderer().Draw();
		}

		[Fact]
		public void CargoMovesBetweenBaysAndIsJettisonedTrackedAndShown()
		{
			var game = InRoom(14);
			InventoryUtil.Give(139, 3);
			InventoryUtil.Give(140, 2);
			// M picks up bay 0, making pickedUpCargo 0. The cursor then moves right twice and down
			// once, from 0 to 7. P puts the load down there, leaving bay 0 empty and -1 in hand.
			game.Press('m');
			Assert.Equal(0, GameState.pickedUpCargo);
			game.Press(ConsoleKey.RightArrow);
			game.Press(ConsoleKey.RightArrow);
			game.Press(ConsoleKey.DownArrow);
			Assert.Equal(7, GameState.cargoChoice);
			game.Press('p');
			Assert.Equal(-1, GameState.pickedUpCargo);
			Assert.Equal(0, GameState.inventory[0, 1]);
			Assert.Equal(new short[] { 139, 3 }, new[] { GameState.inventory[7, 0], GameState.inventory[7, 1] });
			game.Press('k');
			Assert.Equal(139, GameState.trackCargo);
			game.Press('i');
			Assert.Equal(139, GameState.showInfoForTile);
			Draw();
			game.Press('j');
			Assert.Equal(2, InventoryUtil.GetAmount(139));
			Assert.Equal(2, InventoryUtil.GetAmount(140));
		}

		[Fact]
		public void CargoBayWrapsTheCursorAroundTheThirtyBays()
		{
			var game = InRoom(14);
			// Bays run in rows of five: Up from 0 wraps to 25 in the bottom row, Left from 25
			// wraps to 29 in that row, and Down from 29 wraps to 4 in the top row.
			game.Press(ConsoleKey.UpArrow);
			Assert.Equal(25, GameState.cargoChoice);
			game.Press(ConsoleKey.LeftArrow);
			Assert.Equal(29, GameState.cargoChoice);
			game.Press(ConsoleKey.DownArrow);
			Assert.Equal(4, GameState.cargoChoice);
		}

		[Fact]
		public void LifeFormsAreNotJettisonedAwayFromAStation()
		{
			var game = InRoom(14);
			InventoryUtil.Give(97);
			// Item 97 stays in the hold and a warning is raised, because the ship is away from a
			// station.
			game.Press('j');
			Assert.Equal(1, InventoryUtil.GetAmount(97));
			Assert.Equal(ProgramState.language.GetText("jettisonLifeForms"), ProgramState.warning);
		}

		[Fact]
		public void AboveABodyTheYardIsFilledAndCargoBeamedDown()
		{
			var game = InRoom(14);
			Entity rocks = AboveRocks();
			// Five tiles of ground 109 run across the player's row; F places the three units of
			// 139 into three of them as air.
			for (int x = 30; x <= 34; x++)
				rocks.SetGround(x, 16, 109);
			InventoryUtil.Give(139, 3);
			game.Press('f');
			Assert.Equal(0, InventoryUtil.GetAmount(139));
			int filled = 0;
			for (int x = 30; x <= 34; x++)
				filled += rocks.GetAir(x, 16) == 139 ? 1 : 0;
			Assert.Equal(3, filled);
			InventoryUtil.Give(140, 2);
			// The player's own tile is then cleared over ground 100, and Space beams down one of
			// the two 140s onto it.
			rocks.SetAir(32, 16, 0);
			rocks.SetGround(32, 16, 100);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(140, rocks.GetAir(32, 16));
			Assert.Equal(1, InventoryUtil.GetAmount(140));
		}

		[Fact]
		public void NextToAShipFactoryAnAddonIsFittedOnce()
		{
			var game = InRoom(14);
			Entity rocks = AboveRocks();
			// Air 214 sits one tile east of the player; F fits addon 1 using one 145, and a second
			// F uses none because the addon is already fitted.
			rocks.SetAir(33, 16, 214);
			InventoryUtil.Give(145, 2);
			game.Press('f');
			Assert.True(AttributeUtil.Contains(GameState.addons, 1));
			Assert.Equal(1, InventoryUtil.GetAmount(145));
			game.Press('f');
			Assert.Equal(1, InventoryUtil.GetAmount(145));
		}

		[Fact]
		public void EngineeringRepairsWithTheMaterialsAsked()
		{
			var game = InRoom(15);
			// True marks component 2 as needing repair: Space without materials keeps it true and
			// warns, while P with three 141 repairs it and uses two.
			GameState.shipComponents[2] = true;
			game.Press(ConsoleKey.DownArrow);
			game.Press(ConsoleKey.DownArrow);
			Assert.Equal(2, GameState.componentChoice);
			Draw();
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.True(GameState.shipComponents[2]);
			Assert.Equal(ProgramState.language.GetText("warnRepairInsufficient"), ProgramState.warning);
			InventoryUtil.Give(141, 3);
			game.Press('p');
			Assert.False(GameState.shipComponents[2]);
			Assert.Equal(1, InventoryUtil.GetAmount(141));
		}

		[Fact]
		public void EngineeringUpgradesStorageAndConvertsFuelToPetroop()
		{
			var game = InRoom(15);
			GameState.maxPetroop = 10;
			InventoryUtil.Give(130, 10);
			// G spends all ten 130 to raise maxPetroop from 10 to 11.
			game.Press('g');
			Assert.Equal(11, GameState.maxPetroop);
			Assert.Equal(0, InventoryUtil.GetAmount(130));
			InventoryUtil.Give(138, 6);
			// F turns conversion on; with fuelConversionTicks at 99, a conversion happens within
			// the 20 frames, turning five 138 into one petroop and leaving one. F again turns it
			// off.
			game.Press('f');
			Assert.True(GameState.convertFuelToPetroop);
			GameState.fuelConversionTicks = 99;
			game.Frames(20);
			Assert.Equal(1, GameState.petroop);
			Assert.Equal(1, InventoryUtil.GetAmount(138));
			Draw();
			game.Press('f');
			Assert.False(GameState.convertFuelToPetroop);
		}

		[Fact]
		public void AnAddonIsShownAndRemovedNextToAShipFactory()
		{
			var game = InRoom(15);
			AttributeUtil.Add(GameState.addons, 8);
			for (int i = 0; i < 4; i++)
				game.Press(ConsoleKey.DownArrow);
			game.Press('i');
			Assert.Equal(152, GameState.showInfoForTile);
			Draw();
			// Until air 214 is placed at (31, 17), diagonal to the player's (32, 16), M leaves
			// addon 8 fitted.
			Assert.False(Sdars.availableActions[Sdars.ENGINEERING_CONTEXT_REMOVE]); // not above a body
			game.Press('m');
			Assert.True(AttributeUtil.Contains(GameState.addons, 8));
			AboveRocks().SetAir(31, 17, 214);
			game.Press('m');
			Assert.False(AttributeUtil.Contains(GameState.addons, 8));
		}

		[Fact]
		public void QuartersShowAbilitiesAndDismissAnyoneButTheCaptain()
		{
			var game = InRoom(16);
			// CrewUtil.Add fills slot 1; M on the captain in slot 0 changes nothing, while M on
			// slot 1 empties it.
			CrewUtil.Add(2, 3);
			game.Press('m');
			Assert.Equal(1, GameState.crew[0, 0]);
			game.Press(ConsoleKey.RightArrow);
			Assert.Equal(1, GameState.selectedCrewMember);
			game.Press('i');
			Assert.Equal(3, GameState.showInfoForCrew);
			Draw();
			game.Press('m');
			Assert.Equal(0, GameState.crew[1, 0]);
		}

		[Fact]
		public void ReadyroomShowsInfoOnlyForCollectiblesFound()
		{
			var game = InRoom(17);
			AttributeUtil.Add(GameState.collectibles, 249);
			game.Press('i');
			Assert.Equal(-1, GameState.showInfoForTile);
			game.Press(ConsoleKey.UpArrow);
			game.Press(ConsoleKey.RightArrow);
			Assert.Equal(9, GameState.lookingAtCollectible);
			game.Press('i');
			Assert.Equal(249, GameState.showInfoForTile);
			Draw();
		}

		[Fact]
		public void DatabasePagesOpenReadFollowLinksAndGoBack()
		{
			var game = InRoom(0);
			// Waits up to 600 frames for the intro to reach 220, the value the other database
			// tests set directly before pressing keys.
			for (int i = 0; i < 600 && GameState.databaseIntroSequence < 220; i++)
				game.Frame();
			// RightArrow opens the root and DownArrow moves to Ship parts, which RightArrow
			// enters. The next RightArrow moves into the text, where 1 follows the first link to
			// Cosmos drive. LeftArrow then returns to the root with navigation still at 1.
			game.Press(ConsoleKey.RightArrow);
			Assert.True(Resource.database.open);
			game.Press(ConsoleKey.DownArrow);
			Assert.Equal("Ship parts", Resource.database.pages[Resource.database.navigation].key);
			game.Press(ConsoleKey.RightArrow);
			Assert.Equal("Ship parts", GameState.currentDatabasePage.key);
			Assert.Equal("Telepopper", GameState.currentDatabasePage.pages[0].key);
			game.Press(ConsoleKey.RightArrow);
			Assert.True(GameState.databaseCursoring);
			Draw();
			game.Press(ConsoleKey.D1, '1');
			Assert.False(GameState.databaseCursoring);
			Assert.Equal("Cosmos drive", GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation].key);
			game.Press(ConsoleKey.LeftArrow);
			Assert.Same(Resource.database, GameState.currentDatabasePage);
			Assert.Equal(1, Resource.database.navigation);
		}

		[Fact]
		public void ALongPageScrollsToItsLastLine()
		{
			var game = InRoom(0);
			GameState.databaseIntroSequence = 220;
			DatabasePage lifeforms = Resource.flatDatabase["Lifeforms"];
			GameState.currentDatabasePage = lifeforms;
			lifeforms.open = true;
			lifeforms.navigation = Array.IndexOf(lifeforms.pages, Resource.flatDatabase["Guttelus"]);
			game.Press(ConsoleKey.RightArrow);
			Assert.True(GameState.databaseCursoring);
			// The page's lines are its text cached at width 57 and split on <br/>; 32 lines fit,
			// so the cursor stops at lines - 32 (40 lines give 8), even though Down is pressed
			// once per line.
			int lines = Resource.flatDatabase["Guttelus"].GetCachedText(57).Split("<br/>").Length;
			Assert.True(lines > 32);
			for (int i = 0; i < lines; i++)
				game.Press(ConsoleKey.DownArrow);
			Assert.Equal(lines - 32, GameState.databaseCursor);
		}

		[Fact]
		public void ClassifiedPagesAreCensoredUntilTheStoryReachesThem()
		{
			new GameDriver();
			GameState.storyPoint = 7;
			Assert.True(DatabaseUtil.IsClassified("Grog"));
			// Letters become █ while spaces and punctuation stay; Grog is classified at story
			// point 7 and open from 8.
			Assert.Equal("██ █-█.", DatabaseUtil.Censor("ab c-d."));
			GameState.storyPoint = 8;
			Assert.False(DatabaseUtil.IsClassified("Grog"));
		}

		[Fact]
		public void EveryRoomLeavesToTheDeckOrTheOverview()
		{
			foreach (var (room, key) in new[] { ((byte) 14, 'c'), ((byte) 15, 'e'), ((byte) 16, 'u'), ((byte) 17, 'm'), ((byte) 0, 'o') })
			{
				var game = InRoom(room);
				GameState.databaseIntroSequence = 220;
				// L from each room returns to the deck, room 5; the room and its waypoint are then
				// set up again, so the room's own key, pressed inside it, leaves to the overview.
				game.Press('l');
				Assert.Equal(5, GameState.room);
				GameState.room = room;
			InteriorUtil.SetUp3DInterior();
			InteriorUtil.PutPlayerOnWaypoint(room == 14 ? 10 : room == 15 ? 19 : room == 16 ? 15 : room == 17 ? 4 : 13);
				game.Frames(2);
				game.Press(key);
				Assert.Equal(0, GameState.perspective);
			}
		}

		[Fact]
		public void DuringSelfDestructTheOverviewIsRefused()
		{
			var game = InRoom(15);
			GameState.destructionSystemOn = true;
			GameState.destructionCountdown = 50;
			// With self-destruct running, V and E leave the player in engineering at perspective
			// 1.
			game.Press('v');
			game.Press('e');
			Assert.Equal(1, GameState.perspective);
			Assert.Equal(15, GameState.room);
		}
	}
}
