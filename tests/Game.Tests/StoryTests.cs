/*
 * Walks the story through its stages: each test sets storyPoint to the stage before the one under
 * test, builds the condition for the next stage and runs frames until the stage changes. InGame
 * starts a generated cosmos in the home system at a chosen stage. AssertStage checks the stage
 * number and that the current transmission is that stage's text formatted with REWARD. Land puts
 * the ship over the surface of an ordinary planet, and Machines lays rows of a machine between two
 * supply yards on the home planet. The headline test moves cosmosClock forward instead of waiting
 * out frames.
 */
using System;
using Game;
using Xunit;

namespace Game.Tests
{
	/* The story's stages (StoryProcessor) and the headline's life (EventsProcessor), played through the program's frames
	 */
	public class StoryTests
	{
		private readonly GameDriver game = new GameDriver();

		// A generated cosmos, in the game at its start (the home system), at the given stage
		private void InGame(int storyPoint = 0)
		{
			game.InGame("Story");
			GameState.storyPoint = storyPoint;
		}

		private static void AssertStage(int stage)
		{
			Assert.Equal(stage, GameState.storyPoint);
			// The current transmission must be this stage's text, looked up as "story" plus the
			// stage number and formatted with REWARD.
			Assert.Equal(ProgramState.language.GetText("story" + stage, StoryConstant.REWARD), TransmissionUtil.GetCurrent().text);
		}

		// On the surface of the first planet of an ordinary system: its tile under the ship
		private Entity Land(out int x, out int z)
		{
			// Searches from system 1 onward, skipping the home system 0, for the first system
			// whose first entity is a planet (type 3) named after the system with " I".
			GameState.inSystem = Array.FindIndex(GameState.systems, 1, s => s.entities.Length > 0 && s.entities[0].type == 3 && s.entities[0].name == s.name + " I");
			Entity planet = GameState.systems[GameState.inSystem].entities[0];
			GameState.inEntity = GameState.targetEntity = 0;
			// Zoom 500 is the body view, and bodyPosX -10 places the ship over the surface; three
			// frames pass before the tile under the ship is read.
			GameUtil.SetZoom(500);
			GameState.bodyPosX = GameState.bodyCamPosX = -10;
			game.Frames(3);
			x = GameState.transientPlayerTileX;
			z = GameState.transientPlayerTileZ;
			return planet;
		}

		// Rows of machines on the home planet at z, each between a housing yard with life forms and a power yard with power units
		private static Entity Machines(byte machine, byte ground)
		{
			Entity planet = GameState.systems[0].entities[0];
			const int z = 20;
			for (int x = 10; x < 50; x++)
			{
				// Row z-1 is ground 192 with 97 above it and row z+1 is ground 196 with 127 above
				// it, forming the two yards on either side of the machine row; row z+2 gets 5 in
				// the air.
				planet.SetGroundRaw(x, z - 1, 192);
				planet.SetAirRaw(x, z - 1, 97);
				planet.SetGroundRaw(x, z, ground);
				planet.SetAirRaw(x, z, machine);
				planet.SetGroundRaw(x, z + 1, 196);
				planet.SetAirRaw(x, z + 1, 127);
				planet.SetAirRaw(x, z + 2, 5);
			}
			// The raw writes are followed by a scan of system 0, entity 0 for active tiles, so the
			// frames that follow find the new machines.
			EntityUtil.CheckForActiveTiles(planet, 0, 0);
			return planet;
		}

		[Fact]
		public void ANewGameStartsWithTheFirstTransmissionWhichROpens()
		{
			InGame();
			AssertStage(StoryConstant.LOOKING_FOR_STATION);
			Assert.Single(GameState.transmissions);
			// 'r' opens the first transmission, and frames then run for 600 so its text has time
			// to reach the screen.
			game.Press('r');
			game.FramesFor(600);
			Assert.Contains("Welcome aboard, captain.", GameDriver.Screen());
		}

		[Fact]
		public void DockingAtAStationFindsIt()
		{
			InGame();
			game.OnStation();
			game.Press('i');
			// Frames run until docking has put the player in the walking view (perspective 1),
			// with 5000 as the bound, and two more frames let the story react.
			game.FramesFor(5000, () => GameState.perspective == 1);
			game.Frames(2);
			AssertStage(StoryConstant.HAVE_FOUND_STATION);
		}

		[Fact]
		public void BuyingInAShopIsTheNextStage()
		{
			InGame(StoryConstant.HAVE_FOUND_STATION);
			GameState.inEntity = Array.FindIndex(GameState.systems[0].entities, e => e.type == 7);
			GameState.perspective = 1;
			game.Frames(3);
			Assert.Equal(StoryConstant.HAVE_FOUND_STATION, GameState.storyPoint);
			// Being docked alone leaves the stage unchanged. The buy happens in room 4 with plenty
			// of chits, through the game's own frames, and only then does the stage move on.
			GameState.room = 4;
			GameState.currentMenu = GameUtil.GetRoomMenu(4);
			GameState.chits = 100000;
			game.Press(ConsoleKey.Enter, '\r');
			game.Frames(2);
			Assert.True(InventoryUtil.Contains((byte) GameState.currentMenu[0].ItemId));
			AssertStage(StoryConstant.HAVE_BOUGHT_STUFF);
		}

		[Fact]
		public void BuildingAMineOnAMineralIsTheNextStage()
		{
			InGame(StoryConstant.HAVE_BOUGHT_STUFF);
			Entity planet = Land(out int x, out int z);
			// Mineral ground 5 under the ship with clear air above it, plus three of tile 128 in
			// the hold, give the mine (105) both a place and its cost.
			planet.SetGroundRaw(x, z, 5);
			planet.SetAirRaw(x, z, planet.GetClearTile());
			InventoryUtil.Give(128, 3);
			game.Press('u');
			// 'u' opens the build menu, and the choice is set straight to the mine's index before
			// Space builds it.
			GameState.buildChoice = (byte) Array.FindIndex(Constant.BUILD_MENU, t => t.tile == 105);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(105, planet.GetAirRaw(x, z));
			game.FramesFor(5000, () => GameState.storyPoint != StoryConstant.HAVE_BOUGHT_STUFF);
			AssertStage(StoryConstant.MINE_ON_MINERAL);
		}

		[Fact]
		public void AMineOnBareGroundDoesNotCount()
		{
			InGame(StoryConstant.HAVE_BOUGHT_STUFF);
			// Mines standing on ground 99 instead of mineral ground 5 leave the stage where it
			// was.
			Machines(105, 99);
			game.Frames(3);
			Assert.Equal(StoryConstant.HAVE_BOUGHT_STUFF, GameState.storyPoint);
		}

		[Fact]
		public void APoweredMineWithWorkersIsTheNextStage()
		{
			InGame(StoryConstant.MINE_ON_MINERAL);
			// The same rows on mineral ground 5, with both yards supplied, move the stage from
			// MINE_ON_MINERAL to MINE_POWERED.
			Machines(105, 5);
			game.FramesFor(5000, () => GameState.storyPoint != StoryConstant.MINE_ON_MINERAL);
			AssertStage(StoryConstant.MINE_POWERED);
		}

		[Fact]
		public void AWorkingRefineryIsTheNextStageAndReadingItCompletesTheIntro()
		{
			InGame(StoryConstant.MINE_POWERED);
			Machines(107, 99);
			game.FramesFor(5000, () => GameState.storyPoint != StoryConstant.MINE_POWERED);
			AssertStage(StoryConstant.REFINERY_BUILT);
			// The stage holds at REFINERY_BUILT over more frames. The first 'r' reads its
			// transmission, which stays current; the second moves the story to INTRO_COMPLETE.
			game.Frames(3);
			Assert.Equal(StoryConstant.REFINERY_BUILT, GameState.storyPoint);
			game.Press('r');
			game.Frames(2);
			AssertStage(StoryConstant.REFINERY_BUILT);
			Assert.Equal(TransmissionUtil.GetCurrent(), GameState.transmissions[GameState.transmissionIndex]);
			game.Press('r');
			game.Frames(2);
			AssertStage(StoryConstant.INTRO_COMPLETE);
		}

		[Fact]
		public void LandingOnAGrogPlanetDiscoversTheEnergyFunnels()
		{
			InGame(StoryConstant.LOOKING_FOR_GROG);
			GameState.inSystem = GameState.grogSystem;
			GameState.inEntity = GameState.targetEntity = 0;
			// Being in the grog system's first entity is not enough; the stage changes only once
			// zoom 500 puts the view on the body.
			game.Frames(3);
			Assert.Equal(StoryConstant.LOOKING_FOR_GROG, GameState.storyPoint);
			GameUtil.SetZoom(500);
			game.Frames(3);
			AssertStage(StoryConstant.DISCOVERED_GROG_ENERGY_FUNNELS);
		}

		[Fact]
		public void TheRewardComesOnceBothGrogPlanetsAreGone()
		{
			InGame(StoryConstant.GROG_A_DESTROYED);
			Entity[] grog = GameState.systems[GameState.grogSystem].entities;
			int chits = GameState.chits;
			// Removing one grog planet keeps GROG_A_DESTROYED. Replacing the second with a type 1
			// entity named Debris at the same distance and angle also counts as gone, and the
			// reward is then added to the chits.
			grog[0] = null;
			game.Frames(3);
			Assert.Equal(StoryConstant.GROG_A_DESTROYED, GameState.storyPoint);
			grog[1] = new Entity("Debris", 1, 0, grog[1].distance, grog[1].angle, 0);
			game.Frames(3);
			AssertStage(StoryConstant.REWARD_RECEIVED);
			Assert.Contains(StoryConstant.REWARD.ToString(), TransmissionUtil.GetCurrent().text);
			Assert.Equal(chits + StoryConstant.REWARD, GameState.chits);
		}

		[Fact]
		public void AHeadlineShowsOnTheTickerForAWhileAndThenClears()
		{
			InGame();
			GameState.headline = "Comet sighted";
			game.Frames(2);
			Assert.Contains("Comet sighted", GameDriver.Screen());
			// The headline lasts HEADLINE_SECONDS of cosmosClock: one second short of that it
			// stays, and at the full span it is cleared and leaves the ticker.
			GameState.cosmosClock += EventsProcessor.HEADLINE_SECONDS - 1;
			game.Frames(2);
			Assert.Equal("Comet sighted", GameState.headline);
			GameState.cosmosClock += 1;
			game.Frames(2);
			Assert.Null(GameState.headline);
			Assert.DoesNotContain("Comet sighted", GameDriver.Screen());
		}
	}
}
