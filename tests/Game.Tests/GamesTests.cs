/*
 * Drives the arcade mini-games Maze Base, Rock Blaster and Spacejack through a GameDriver that
 * feeds key presses and steps frames, then checks the static state classes each game writes.
 * Because that state is static, each test starts from AtTheBar, which resets GameState and builds
 * a one-system cosmos with the player in the station bar. InCorridor adds a hand-made maze on top
 * of that, and AtTheTable adds a stacked deck. Build must run after any maze tile or entity edit
 * so the geometry matches. Waits use FramesUntil with a cap of 200 frames.
 */
using System;
using System.Collections.Generic;
using Game;
using Game.MazeBase;
using Game.RockBlaster;
using Game.Spacejack;
using Xunit;

namespace Game.Tests
{
	public class GamesTests
	{
		// In the bar of a station: body inEntity of system 0; the arcade has Rock Blaster when inEntity % 3 is 0, Maze Base when 1
		private static GameDriver AtTheBar(int inEntity)
		{
			var game = new GameDriver();
			// Runs before any state is set here, so nothing from an earlier test's cosmos is left
			// behind.
			WriteUtil.ResetGameState();
			var system = new System("Test", Constant.CIVILISATION, 0, 0, 0);
			// Sized inEntity + 1 so the index the player sits at exists. The lower ports are
			// filled too, spaced along x at 100 + 50 * i, so inEntity 1 gives ports at x 100 and
			// 150.
			system.entities = new Entity[inEntity + 1];
			for (int i = 0; i <= inEntity; i++)
				system.entities[i] = new Entity("Port " + i, 7, 0, 100 + 50 * i, 0);
			GameState.systems = new[] { system };
			GameState.ships = new Ship[0];
			GameState.inSystem = 0;
			GameState.inEntity = inEntity;
			GameState.zoom = 500;
			InteriorUtil.SetUp3DInterior();
			InteriorUtil.InitialiseStation();
			InteriorUtil.PutPlayerOnWaypoint(28);
			GameState.perspective = GameState.lastPerspective = 1;
			GameState.room = 1;
			// Read after room is set to 1, so the menu holds the bar's options that the A and P
			// presses in the tests rely on.
			GameState.currentMenu = GameUtil.GetRoomMenu(1);
			// Mode 5 is the mode NewGameTests reach once a game has started, so key presses go to
			// in-game handling.
			ProgramState.mode = 5;
			game.Frames(2);
			return game;
		}

		// A fresh maze with an open corridor along +z from the player at (10,10), facing +z, and nothing else in it
		private static GameDriver InCorridor()
		{
			GameDriver game = AtTheBar(1);
			game.Press('a');
			Assert.Equal(11, GameState.room);
			// A fresh 128-slot array with a zero count leaves only what a test adds with
			// MiniGameUtil.AddEntity. The single entity a test adds is the one later checked at
			// entities3d[0].
			GameState.entities3d = new Entity3D[128];
			GameState.entityCount3d = 0;
			// Tiles with x 10 or z 10 become 0 and the rest of x 9..11, z 9..14 become 15, giving
			// an open cross at (10,10). For example, (10,12) and (11,10) are 0, while (9,12) and
			// (11,13) are 15. Tests then overwrite single tiles of it.
			for (int z = 9; z <= 14; z++)
				for (int x = 9; x <= 11; x++)
					GameState.wall3dTiles[x, z] = (short) (x == 10 || z == 10 ? 0 : 15);
			return game;
		}

		/// <summary>
		/// Recomputes the maze geometry by ref into MazeBaseGameState.geometry; tests call it after
		/// editing tiles or adding entities and before the first key press.
		/// </summary>
		private static void Build() => MazeBaseGeometryUtil.Calculate(ref MazeBaseGameState.geometry);

		[Fact]
		public void MazeBaseOpensFromTheArcadeAndLeavesBackToTheStationBar()
		{
			// With inEntity 1, 1 % 3 is 1, so A opens Maze Base in room 11.
			GameDriver game = AtTheBar(1);
			game.Press('a');
			Assert.Equal(11, GameState.room);
			Assert.Equal(1, MazeBaseGameState.state);
			Assert.Equal(0, MazeBaseGameState.level);
			Assert.Equal(MazeBaseConstant.START_HEALTH, MazeBaseGameState.health);
			// The tile grid is 20 wide while the maze runs and 64 wide again once L returns to the
			// bar, so the maze replaces the station's grid and leaving restores it.
			Assert.Equal(20, GameState.wall3dTiles.GetLength(0));
			game.Press('l');
			Assert.Equal(1, GameState.room);
			Assert.Equal(64, GameState.wall3dTiles.GetLength(0));
		}

		[Fact]
		public void MazeBaseWalksTurnsAndOpensALockedDoorOnlyWithAKey()
		{
			GameDriver game = InCorridor();
			// Tile 17 straight ahead at (10,11) blocks the step and shows the locked message; the
			// key, entity type 2, sits east at (11,10) on the open arm of the cross.
			GameState.wall3dTiles[10, 11] = 17;
			MiniGameUtil.AddEntity(2, 11, 10);
			Build();
			game.Press('w');
			Assert.Equal(ProgramState.language.GetText("mazeBaseLocked"), ProgramState.message);
			Assert.Equal(10, GameState.player3dZ);
			Assert.Equal(17, GameState.wall3dTiles[10, 11]);
			// Direction 2 matches a camera angle of 90, at 45 degrees per direction step; the wait
			// lets the turn finish before walking.
			game.Press(ConsoleKey.RightArrow);
			Assert.Equal(2, GameState.player3dDirection);
			game.FramesUntil(() => GameState.camera3dAngleY == 90, 200);
			game.Press('w');
			// Stepping onto the key's tile picks it up: the key count rises to 1 and slot 0
			// empties.
			game.FramesUntil(() => MazeBaseGameState.keys == 1, 200);
			Assert.Equal(11, GameState.player3dX);
			Assert.Null(GameState.entities3d[0]);
			game.Press(ConsoleKey.LeftArrow);
			game.FramesUntil(() => GameState.camera3dAngleY == 0, 200);
			game.Press('a');
			// Strafing left while facing +z moves back to x 10; the camera runs at 8 units per
			// tile, so 80 means the glide reached tile 10.
			game.FramesUntil(() => GameState.camera3dX == 80, 200);
			// With a key held, this W opens the door, turning 17 into 18 and spending the key, but
			// does not move the player; the next W steps onto z 11.
			game.Press('w');
			Assert.Equal(18, GameState.wall3dTiles[10, 11]);
			Assert.Equal(0, MazeBaseGameState.keys);
			game.Press('w');
			Assert.Equal(11, GameState.player3dZ);
		}

		[Fact]
		public void MazeBaseGoalNeedsEveryPointThenBuildsTheNextLevel()
		{
			GameDriver game = InCorridor();
			// Tile 16 at (10,11) is the goal, with a point entity of type 0 behind it at (10,12);
			// points start one short of level 0's quota.
			GameState.wall3dTiles[10, 11] = 16;
			MiniGameUtil.AddEntity(0, 10, 12);
			Build();
			MazeBaseGameState.points = MazeBaseConstant.POINTS_PER_LEVEL[0] - 1;
			game.Press('w');
			// Camera Z of 88 is 8 × 11, the goal tile; the extra frame lets the goal check run,
			// and the level stays 0 because a point is still short.
			game.FramesUntil(() => GameState.camera3dZ == 88, 200);
			game.Frame();
			Assert.Equal(0, MazeBaseGameState.level);
			game.Press('w');
			// Taking the point at (10,12) fills the quota and adds 1 to score; stepping back onto
			// the goal with S then starts level 1, resetting points and returning the player to z
			// 10.
			game.FramesUntil(() => MazeBaseGameState.points == MazeBaseConstant.POINTS_PER_LEVEL[0], 200);
			Assert.Equal(1, MazeBaseGameState.score);
			game.Press('s');
			game.FramesUntil(() => MazeBaseGameState.level == 1, 200);
			Assert.Equal(0, MazeBaseGameState.points);
			Assert.Equal(10, GameState.player3dZ);
			Assert.Equal(1, MazeBaseGameState.state);
		}

		[Fact]
		public void MazeBaseIsWonAtTheGoalOfTheLastLevelAndSpacePlaysAgain()
		{
			GameDriver game = InCorridor();
			GameState.wall3dTiles[10, 11] = 16;
			Build();
			// The last level with its full quota, so reaching the goal sets state 3 instead of
			// building another level; Space then restarts at level 0 in state 1.
			MazeBaseGameState.level = MazeBaseConstant.LEVELS - 1;
			MazeBaseGameState.points = MazeBaseConstant.POINTS_PER_LEVEL[MazeBaseConstant.LEVELS - 1];
			game.Press('w');
			game.FramesUntil(() => MazeBaseGameState.state == 3, 200);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(1, MazeBaseGameState.state);
			Assert.Equal(0, MazeBaseGameState.level);
		}

		[Fact]
		public void MazeBaseBaddieHuntsThePlayerAndTheLastHealthEndsTheGame()
		{
			GameDriver game = InCorridor();
			// A baddie of type 1 three tiles ahead moves toward the player; its hit costs one
			// health, starts the vignette and removes it from slot 0.
			MiniGameUtil.AddEntity(1, 10, 13);
			Build();
			game.FramesUntil(() => MazeBaseGameState.health == MazeBaseConstant.START_HEALTH - 1, 200);
			Assert.True(MazeBaseGameState.vignetteTicks > 0);
			Assert.Null(GameState.entities3d[0]);
			MiniGameUtil.AddEntity(1, 10, 12);
			Build();
			// With one health left, the next hit sets state 2, after which W no longer moves the
			// player.
			MazeBaseGameState.health = 1;
			game.FramesUntil(() => MazeBaseGameState.state == 2, 200);
			game.Press('w');
			Assert.Equal(10, GameState.player3dZ);
		}

		[Fact]
		public void RockBlasterOpensFromTheArcadeFliesShootsAndLeavesBackToTheBar()
		{
			// inEntity 0 gives 0 % 3 = 0, so A opens Rock Blaster in room 7, and wave 1 starts
			// with three rocks.
			GameDriver game = AtTheBar(0);
			game.Press('a');
			Assert.Equal(7, GameState.room);
			game.FramesUntil(() => RockBlasterGameState.wave == 1, 200);
			Assert.Equal(3, RockBlasterGameState.rocks.Count);
			game.Press(ConsoleKey.RightArrow);
			Assert.Equal(RockBlasterConstant.TURN, RockBlasterGameState.ship.angle);
			game.Press(ConsoleKey.UpArrow);
			Assert.True(RockBlasterGameState.ship.vx > 0);
			// Rocks are cleared before firing so no rock can take the shot before it is counted.
			RockBlasterGameState.rocks.Clear();
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Single(RockBlasterGameState.shots);
			game.Press('l');
			Assert.Equal(1, GameState.room);
			Assert.Equal(0, RockBlasterGameState.wave);
		}

		[Fact]
		public void RockBlasterShotBreaksARockIntoTwoSmallerOnes()
		{
			GameDriver game = AtTheBar(0);
			game.Press('a');
			RockBlasterGameState.rocks.Clear();
			// A size-3 rock in the shot's path; the hit scores 10, removes the shot and splits the
			// rock into two of size 2.
			RockBlasterGameState.rocks.Add(new SpaceObject { x = 120, y = 60, size = 3 });
			game.Press(ConsoleKey.Spacebar, ' ');
			game.FramesUntil(() => RockBlasterGameState.score > 0, 200);
			Assert.Equal(10, RockBlasterGameState.score);
			Assert.Equal(2, RockBlasterGameState.rocks.Count);
			Assert.All(RockBlasterGameState.rocks, rock => Assert.Equal(2, rock.size));
			Assert.Empty(RockBlasterGameState.shots);
		}

		[Fact]
		public void RockBlasterEndsWhenARockHitsTheShipAndSpacePlaysAgain()
		{
			GameDriver game = AtTheBar(0);
			game.Press('a');
			// Score is set to 30 so the reset to 0 on replay is visible.
			RockBlasterGameState.score = 30;
			RockBlasterGameState.rocks.Clear();
			// A size-1 rock placed to reach the ship ends the game in state 1; while it is over,
			// RightArrow leaves the angle at 0.
			RockBlasterGameState.rocks.Add(new SpaceObject { x = 130, y = 120, size = 1 });
			game.FramesUntil(() => RockBlasterGameState.state == 1, 200);
			game.Press(ConsoleKey.RightArrow);
			Assert.Equal(0, RockBlasterGameState.ship.angle);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(0, RockBlasterGameState.state);
			Assert.Equal(0, RockBlasterGameState.score);
		}

		[Fact]
		public void SpacejackDealsStandsShowsTheResultAndLeavesBackToTheBar()
		{
			GameDriver game = AtTheBar(0);
			// P opens Spacejack in room 9. A deal may finish at once, so either state 1 or a set
			// result is accepted after Space.
			game.Press('p');
			Assert.Equal(9, GameState.room);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(2, SpacejackGameState.playerHand.Count);
			Assert.True(SpacejackGameState.state == 1 || SpacejackGameState.result != null);
			// Standing lets the bar draw until its total is at least 17, then sets state 2 and a
			// result.
			game.Press('s');
			Assert.Equal(2, SpacejackGameState.state);
			Assert.NotNull(SpacejackGameState.result);
			Assert.True(MiniGameUtil.GetSpacejackTotal(SpacejackGameState.barHand) >= 17);
			game.Press('l');
			Assert.Equal(1, GameState.room);
		}

		// Cards are dealt from the top of the deck: player, bar, player, bar, then draws
		private static GameDriver AtTheTable(params int[] deck)
		{
			GameDriver game = AtTheBar(0);
			game.Press('p');
			var cards = new List<int>(deck);
			// The given cards go first, and the rest of 0..51 follow in ascending order, skipping
			// any already listed. AtTheTable(12, 1, 11, 2, 9) gives 12, 1, 11, 2, 9, 0, 3, 4, 5,
			// 6, 7, 8, 10, 13 and on.
			for (int i = 0; cards.Count < 52; i++)
				if (!cards.Contains(i))
					cards.Add(i);
			// Set after P opens the table and before Space deals, so the deal draws in this order.
			SpacejackGameState.deck = cards;
			game.Press(ConsoleKey.Spacebar, ' ');
			return game;
		}

		[Fact]
		public void SpacejackDrawingOver21IsBust()
		{
			// The player gets 12 and 11 for 20, and the bar gets 1 and 2; D draws 9 and busts, and
			// the bar draws nothing more.
			GameDriver game = AtTheTable(12, 1, 11, 2, 9);
			Assert.Equal(20, MiniGameUtil.GetSpacejackTotal(SpacejackGameState.playerHand));
			game.Press('d');
			Assert.Equal("spacejackBust", SpacejackGameState.result);
			Assert.Equal(2, SpacejackGameState.barHand.Count);
		}

		[Fact]
		public void SpacejackBarDrawsTo17AndTheHigherTotalWins()
		{
			// The player holds 9 and 8 and the bar holds 22 and 18, so standing hands the bar the
			// fifth card. A 4 gives the bar 21 and the player loses; an 11 in the second deal
			// turns the result into a win.
			GameDriver game = AtTheTable(9, 22, 8, 18, 4);
			game.Press('s');
			Assert.Equal(21, MiniGameUtil.GetSpacejackTotal(SpacejackGameState.barHand));
			Assert.Equal("spacejackLose", SpacejackGameState.result);
			// Each AtTheTable call rebuilds the whole bar, so the second deal starts clean.
			game = AtTheTable(9, 22, 8, 18, 11);
			game.Press('s');
			Assert.Equal("spacejackWin", SpacejackGameState.result);
		}

		[Fact]
		public void SpacejackAcesCountOneWhenElevenWouldBust()
		{
			Assert.Equal(21, MiniGameUtil.GetSpacejackTotal(new List<int> { 0, 12 }));
			Assert.Equal(21, MiniGameUtil.GetSpacejackTotal(new List<int> { 0, 13, 8 }));
			Assert.Equal(12, MiniGameUtil.GetSpacejackTotal(new List<int> { 0, 13 }));
		}
	}
}
