using System;
using System.IO;
using System.Text;
using System.Threading;
using Game;
using Xunit;

namespace Game.Tests
{
	/* Starts the program as Main does (without the terminal), with the saves in a temporary folder,
	 * and plays frames and keys through Processor
	 */
	class GameDriver
	{
		public readonly Input input = new Input();
		public readonly Processor processor;

		public GameDriver()
		{
			// A fresh folder per driver, named by a new Guid, so no test finds the save files
			// another test wrote.
			Environment.SetEnvironmentVariable("GAME_SAVES_DIR", Path.Combine(Path.GetTempPath(), "corvette-tests-" + Guid.NewGuid()));
			processor = Program.Initialise(input, new Beeper());
			// every test starts from the state the program starts with, whatever the tests before it left
			WriteUtil.ResetGameState();
			ProgramState.menuMode        = 0;
			ProgramState.transitionStage = 0;
			ProgramState.typing          = false;
			ProgramState.keyLock         = false;
			ProgramUtil.ResetAutosave();
		}

		public void Frame()
		{
			Thread.Sleep(20); // Environment.TickCount64 is coarse: sleep well past Processor's 15 ms
			processor.ProcessFromUnity();
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				Frame();
		}

		public void Press(ConsoleKey key, char character = '\0', ConsoleModifiers modifiers = 0)
		{
			// ConsoleKeyInfo takes Shift, Alt and Control as three booleans, each read from its
			// flag; the four frames let the key be handled before the caller checks the state.
			input.Push(new ConsoleKeyInfo(character, key, (modifiers & ConsoleModifiers.Shift) != 0, (modifiers & ConsoleModifiers.Alt) != 0, (modifiers & ConsoleModifiers.Control) != 0));
			Frames(4);
		}

		/// <summary>
		/// Only for letters: 'w' gives ConsoleKey.A + 22, which is ConsoleKey.W, and the character
		/// keeps its case.
		/// </summary>
		public void Press(char letter) => Press(ConsoleKey.A + (char.ToUpperInvariant(letter) - 'A'), letter);

		// Skips the splash and the intro to the main menu
		public void ToMenu()
		{
			Press(ConsoleKey.Spacebar, ' ');
			while (ProgramState.mode == 3)
				Press(ConsoleKey.Escape);
			Frames(2);
		}

		// A generated cosmos with transitions at once, in the game at its start (the home system)
		public void InGame(string cosmos)
		{
			ToMenu();
			CosmosGenerator.GenerateCosmos(cosmos, false);
			ProgramState.transitionCinematicsMode = 0;
			ProgramState.mode = 5;
			Frames(3);
		}

		// On the surface of the home system's station; the generator may have put its pump where the ship sits,
		// and I there opens the pump instead of docking, so that tile is cleared
		public Entity OnStation()
		{
			Game.System home = GameState.systems[0];
			// FindIndex gives -1 when the home system has no body of type 7, and the indexing
			// below then throws.
			GameState.inEntity = GameState.targetEntity = Array.FindIndex(home.entities, e => e.type == 7);
			GameUtil.SetZoom(500);
			Frames(3);
			// The frames above come first so the player's tile read here is the one on this
			// station's surface.
			home.entities[GameState.inEntity].SetAirRaw(GameState.transientPlayerTileX, GameState.transientPlayerTileZ, 0);
			Frames(1);
			return home.entities[GameState.inEntity];
		}

		// Frames until done holds (at the most the given count), which it must then
		public void FramesUntil(Func<bool> done, int most = 300)
		{
			for (int i = 0; i < most && !done(); i++)
				Frame();
			// done is called once more here, so it must give the same answer when asked twice.
			Assert.True(done());
		}

		// Frames for the given time, or until done holds if sooner
		public void FramesFor(int millis, Func<bool> done = null)
		{
			// The end time is fixed once before the first frame; zero or negative millis gives no
			// frames.
			for (long end = ProgramUtil.GetMillis() + millis; (done == null || !done()) && ProgramUtil.GetMillis() < end;)
				Frame();
		}

		// The frame as the program draws it: characters only, or with their colours
		public static string Screen(bool colours = false)
		{
			new Renderer().Draw();
			var text = new StringBuilder();
			for (int y = 0; y < ProgramState.screenHeight; y++, text.Append('\n'))
				for (int x = 0; x < ProgramState.screenWidth; x++)
				{
					Cell cell = Graphics2D.screen[x, y];
					text.Append(cell.Character);
					if (colours)
						text.Append((char) ('A' + cell.ForeColour)).Append((char) ('A' + cell.BackColour));
				}
			return text.ToString();
		}
	}
}
