/*
 * Plays the tutorial through a GameDriver with simulated key presses, then checks the static
 * TutorialState, GameState and ProgramState after each step. Helpers press keys, wait for a stage
 * and page through a prompt. One test plays every stage from the menu until the game returns to
 * mode 4. The other tests write TutorialState fields directly to begin partway through and check a
 * single rule. Each test first calls StartTutorial, and the restart test shows that entering mode
 * 7 resets the stage, build choice, body position and prompt.
 */
using System;
using Game;
using Xunit;

namespace Game.Tests
{
	/* The tutorial (mode 7) from the main menu's T, played with keys through Processor and TutorialProcessor
	 */
	public class TutorialTests
	{
		/// <summary>
		/// xUnit builds a new class instance for each test, so every test gets its own driver,
		/// while the static state classes stay shared.
		/// </summary>
		private readonly GameDriver game = new GameDriver();

		/// <summary>
		/// Only Spacebar sends a character, a space; every other key sends '\0', so arrows and
		/// Backspace arrive as keys alone.
		/// </summary>
		private void Keys(ConsoleKey key, int times = 1, ConsoleModifiers modifiers = 0)
		{
			for (int i = 0; i < times; i++)
				game.Press(key, key == ConsoleKey.Spacebar ? ' ' : '\0', modifiers);
		}

		private void Stage(int stage)
		{
			// The wait stops once the stage reaches the target or beyond, so the equality check
			// fails if a key skipped past the expected stage.
			game.FramesUntil(() => TutorialState.stage >= stage);
			Assert.Equal(stage, TutorialState.stage);
		}

		// Space shows the whole prompt, then any key goes on
		private void Read()
		{
			Keys(ConsoleKey.Spacebar);
			// After Space, promptCharacters must equal the prompt length, meaning the prompt is
			// fully shown before the next key moves on.
			Assert.Equal(TutorialState.prompt.Length, TutorialState.promptCharacters);
			game.Press('x');
		}

		private void StartTutorial()
		{
			game.ToMenu();
			game.Press('t');
			Assert.Equal(7, ProgramState.mode);
		}

		[Fact]
		public void PlaysFromTheMenuToTheEnd()
		{
			StartTutorial();
			Assert.Equal(0, TutorialState.stage);
			// A fresh tutorial starts with three entities in the first system.
			Assert.Equal(3, GameState.systems[0].entities.Length);
			Keys(ConsoleKey.Spacebar);
			Assert.Contains("Welcome", GameDriver.Screen());
			game.Press('x');
			Stage(1);
			game.Press('c');
			Stage(2);
			// Ten presses in each of the four directions complete the movement stage.
			foreach (ConsoleKey key in new[] { ConsoleKey.UpArrow, ConsoleKey.DownArrow, ConsoleKey.LeftArrow, ConsoleKey.RightArrow })
				Keys(key, 10);
			Stage(3);
			game.Press('o');
			Stage(4);
			Assert.Equal(100, GameState.zoom);
			Assert.Contains("Tutoria Prime", GameDriver.Screen());
			Keys(ConsoleKey.DownArrow);
			game.Press('g');
			Stage(5);
			// Flying to the planet places the system view at -32, -12.
			Assert.Equal(-32, TutorialState.systemPosX);
			Assert.Equal(-12, TutorialState.systemPosZ);
			game.Press('i');
			Stage(6);
			Assert.Equal(500, GameState.zoom);
			// Twelve left and two down from the zoomed view reach the target spot for stage 7.
			Keys(ConsoleKey.LeftArrow, 12);
			Keys(ConsoleKey.DownArrow, 2);
			Stage(7);
			game.Press('u');
			Stage(8);
			Keys(ConsoleKey.UpArrow, 1, ConsoleModifiers.Control);
			Stage(9);
			Assert.Contains("Mine", GameDriver.Screen());
			Keys(ConsoleKey.Spacebar);
			Stage(10);
			Keys(ConsoleKey.UpArrow, 1, ConsoleModifiers.Control);
			// Three left, then a build, a step right and a build twice more, makes three
			// placements for stage 10.
			Keys(ConsoleKey.LeftArrow, 3);
			Keys(ConsoleKey.Spacebar);
			Keys(ConsoleKey.RightArrow);
			Keys(ConsoleKey.Spacebar);
			Keys(ConsoleKey.RightArrow);
			Keys(ConsoleKey.Spacebar);
			Stage(11);
			Keys(ConsoleKey.RightArrow, 2);
			game.Press('t');
			Stage(12);
			Keys(ConsoleKey.UpArrow, 1, ConsoleModifiers.Control);
			Keys(ConsoleKey.Spacebar);
			Keys(ConsoleKey.RightArrow);
			Keys(ConsoleKey.Spacebar);
			Keys(ConsoleKey.RightArrow);
			Keys(ConsoleKey.Spacebar);
			Stage(13);
			Keys(ConsoleKey.DownArrow);
			Stage(14);
			game.Press('c');
			Stage(15);
			Assert.Equal(14, GameState.room);
			Keys(ConsoleKey.DownArrow);
			Keys(ConsoleKey.RightArrow);
			Keys(ConsoleKey.Spacebar);
			Stage(16);
			// After beaming down, slot 6 of the inventory holds nothing.
			Assert.Equal(0, GameState.inventory[6, 1]);
			Keys(ConsoleKey.UpArrow, 1, ConsoleModifiers.Control);
			Keys(ConsoleKey.UpArrow, 2);
			Keys(ConsoleKey.LeftArrow, 3);
			foreach (ConsoleKey key in new[] { ConsoleKey.LeftArrow, ConsoleKey.UpArrow, ConsoleKey.RightArrow, ConsoleKey.RightArrow, ConsoleKey.DownArrow })
			{
				Keys(ConsoleKey.Spacebar);
				Keys(key);
			}
			Keys(ConsoleKey.Spacebar);
			Stage(17);
			Read();
			Stage(18);
			game.Press('l');
			Stage(19);
			// Pressing l at stage 18 leaves six units in slot 0, which are sold later.
			Assert.Equal(6, GameState.inventory[0, 1]);
			game.Press('o');
			Stage(20);
			Keys(ConsoleKey.DownArrow);
			game.Press('g');
			Stage(21);
			game.Press('i');
			Stage(22);
			Keys(ConsoleKey.RightArrow, 13);
			Keys(ConsoleKey.UpArrow);
			game.Press('i');
			Stage(23);
			game.Press('y');
			Stage(24);
			Assert.Contains("Scrapyard", GameDriver.Screen());
			// Six backspaces take slot 0 from 6 to 0, and the chits read 160 afterwards.
			Keys(ConsoleKey.Backspace, 6);
			Stage(25);
			Assert.Equal(0, GameState.inventory[0, 1]);
			Assert.Equal(160, GameState.chits);
			game.Press('l');
			Stage(26);
			Read();
			// The last prompt returns to mode 4, the same mode that q leads to.
			Assert.Equal(4, ProgramState.mode);
		}

		[Fact]
		public void QuitsHalfwayAndStartsAgainFromTheTop()
		{
			StartTutorial();
			TutorialState.stage = 10;
			TutorialState.buildMenuChoice = 2;
			TutorialState.bodyPosX = -15;
			game.Press('q');
			Assert.Equal(4, ProgramState.mode);
			game.Frames(40);
			game.Press('t');
			Assert.Equal(7, ProgramState.mode);
			Assert.Equal(0, TutorialState.stage);
			Assert.Equal(0, TutorialState.buildMenuChoice);
			Assert.Equal(0, TutorialState.bodyPosX);
			Assert.Equal(ProgramState.language.GetText("tutorialPrompt0"), TutorialState.prompt);
		}

		[Fact]
		public void BuildMenuChoiceWrapsBothWays()
		{
			StartTutorial();
			TutorialState.stage = 10;
			Keys(ConsoleKey.UpArrow, 1, ConsoleModifiers.Control);
			Assert.Equal(3, TutorialState.buildMenuChoice);
			Keys(ConsoleKey.DownArrow, 1, ConsoleModifiers.Control);
			Assert.Equal(0, TutorialState.buildMenuChoice);
		}

		[Fact]
		public void BuildingOffTheMarkedSquareDoesNotCount()
		{
			StartTutorial();
			TutorialState.stage = 10;
			TutorialState.buildMenuChoice = 2;
			// Placing at -14, 2 leaves subStage at 0; one step left to -15 makes the build count.
			TutorialState.bodyPosX = -14;
			TutorialState.bodyPosZ = 2;
			Keys(ConsoleKey.Spacebar);
			Assert.Equal(0, TutorialState.subStage);
			Keys(ConsoleKey.LeftArrow);
			Keys(ConsoleKey.Spacebar);
			Assert.Equal(1, TutorialState.subStage);
		}

		[Fact]
		public void OnlyThePlanetCanBeFlownToFirst()
		{
			StartTutorial();
			TutorialState.stage = 4;
			Keys(ConsoleKey.UpArrow);
			// Up selects entity 2, but pressing g there neither advances stage 4 nor changes
			// inEntity from 0.
			Assert.Equal(2, TutorialState.targetEntity);
			game.Press('g');
			game.Frames(20);
			Assert.Equal(4, TutorialState.stage);
			Assert.Equal(0, TutorialState.inEntity);
		}

		[Fact]
		public void BeamingDownWaitsForTheGoodsSlot()
		{
			StartTutorial();
			TutorialState.stage = 15;
			// With Right selected, Space does nothing at stage 15; only after Down does Space
			// advance to 16.
			Keys(ConsoleKey.RightArrow);
			Keys(ConsoleKey.Spacebar);
			Assert.Equal(15, TutorialState.stage);
			Keys(ConsoleKey.DownArrow);
			Keys(ConsoleKey.Spacebar);
			Assert.Equal(16, TutorialState.stage);
		}
	}
}
