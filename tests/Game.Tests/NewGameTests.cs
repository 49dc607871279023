/*
 * Exercises the main menu's handling of cosmoses: generating one on a background thread, listing
 * saved ones, deleting with a confirmation, saving and loading back, and leaving unreadable files
 * out. The helpers work through static state. ToMenu clears menu flags, and Generate presses keys
 * and steps frames until WriteUtil.generationThread completes. PlayHighlighted pushes Enter and
 * steps frames while the mode stays 4. xUnit makes a new instance per test and disposes it
 * afterwards, so Dispose resets GameState after each test.
 */
using System;
using System.IO;
using System.Linq;
using Game;
using Xunit;

namespace Game.Tests
{
	public class NewGameTests : IDisposable
	{
		// The main menu, with no typing or loading left over from other tests
		private static GameDriver ToMenu(Action beforeStart = null)
		{
			var game = new GameDriver();
			ProgramState.typing = ProgramState.loading = false;
			ProgramState.savingTick = 0;
			ProgramState.menuMode = 0;
			// Runs after the flags are cleared and before the menu opens, so files it writes exist
			// when the menu first looks for cosmoses.
			beforeStart?.Invoke();
			game.ToMenu();
			return game;
		}

		// Leaves no cosmos in the static state for the other tests
		public void Dispose()
		{
			WriteUtil.ResetGameState();
		}

		// From the main menu: G opens the generation window; name, species, G, and wait for the thread
		private static void Generate(GameDriver game, string name, bool doggos)
		{
			// G is pressed only outside menu mode 2, the generation window, so Generate can be
			// called twice in a row as the list tests do.
			if (ProgramState.menuMode != 2)
				game.Press('g');
			// The name is set directly instead of typed.
			GameState.desiredCosmosName = name;
			game.Press(doggos ? 'd' : 'c');
			game.Press('g');
			// Allows up to 4000 frames for the generation thread; the assertion then fails the
			// test if the thread faulted or is still running.
			for (int i = 0; i < 4000 && !WriteUtil.generationThread.IsCompleted; i++)
				game.Frame();
			Assert.True(WriteUtil.generationThread.IsCompletedSuccessfully);
			game.Frames(2);
		}

		// Enter, then frames until the game starts or the load fails; the loading box shows in between
		private static void PlayHighlighted(GameDriver game)
		{
			// Cleared so the loop stops on a warning raised by this load, not one left from
			// before.
			ProgramState.warning = null;
			// Enter goes straight into the driver's input queue; the loop then runs while the mode
			// stays 4 and no warning appears.
			game.input.Push(new ConsoleKeyInfo('\r', ConsoleKey.Enter, false, false, false));
			bool loadingShown = false;
			for (int i = 0; i < 1000 && ProgramState.mode == 4 && ProgramState.warning == null; i++)
			{
				game.Frame();
				// Or-ed each frame so the loading box counts if it appeared in any frame, even
				// when loading has ended before the loop stops.
				loadingShown |= ProgramState.loading;
			}
			Assert.True(loadingShown);
		}

		[Fact]
		public void GenerationMakesTheWholeCosmosAndSavesIt()
		{
			var game = ToMenu();
			Generate(game, "Testus", true);
			Assert.Equal(2, ProgramState.menuMode);
			Assert.True(GameState.justGenerated);
			Assert.Contains("Testus", GameState.cosmosReadout);
			Assert.Contains(CosmosGenerator.GetMessages(), line => line != null);
			Assert.True(File.Exists(ReadUtil.GetPath("Testus")));

			// Game.System is written out because inside namespace Game the name System resolves to
			// that class, not the .NET namespace; the queue below uses global:: for the same
			// reason.
			Game.System[] systems = GameState.systems;
			Assert.True(systems.Length >= 64);
			Assert.Equal("Doggus Prime", systems[0].entities[0].name);
			Assert.Contains(systems[0].entities, e => e.type == 7);
			Assert.DoesNotContain(systems[0].entities, e => EntityUtil.IsPiratePort(systems[0], e));
			Assert.Equal("Lintor Prime", systems[GameState.lintorianSystem].entities[0].name);
			Assert.Equal("Beep bop", systems[GameState.beeboopSystem].entities[0].name);
			Assert.Equal(new[] {"Grog α", "Grog ß"}, systems[GameState.grogSystem].entities.Take(2).Select(e => e.name));
			Assert.True(systems.Count(s => s.type == 3) >= 2);
			Assert.Contains(systems, s => s.entities.Any(e => EntityUtil.IsPiratePort(s, e)));
			Assert.Contains(systems, s => (s.type == 1 || s.type == 17) && s.entities.Any(e => e.GetAir(32, 16) == 211));
			foreach (Entity planet in systems.SelectMany(s => s.entities).Where(e => e.GetWidth() > 0))
				Assert.Contains(planet.ground.Cast<byte>(), tile => tile != 0 && tile != 1 || planet.type == 1 || planet.type == 4);

			// Every system is reached from home through n/s/e/w
			var reached = new bool[systems.Length];
			// Breadth-first search from system 0 over the n, s, e and w links, where a negative
			// link means none; setting reached before enqueueing queues each system once.
			var queue = new global::System.Collections.Generic.Queue<int>(new[] {0});
			reached[0] = true;
			while (queue.Count > 0)
			{
				Game.System system = systems[queue.Dequeue()];
				foreach (int next in new[] {system.n, system.s, system.e, system.w}.Where(n => n >= 0 && !reached[n]))
				{
					reached[next] = true;
					queue.Enqueue(next);
				}
			}
			Assert.All(reached, Assert.True);

			// Generated ships must each carry orders, and none may have FactionType.Mine.
			Assert.True(GameState.shipCount > 0 && GameState.ships.Take(GameState.shipCount).All(s => s.orders.Count > 0 && s.faction != FactionType.Mine));
			Assert.Equal(0, GameState.inSystem);
			Assert.Equal(100, GameState.zoom);
			Assert.Equal(7, GameState.crew[0, 0]);
			Assert.Equal(1, GameState.crew[0, 1]);
			Assert.True(GameState.chits > 0 && GameState.petroop > 0 && GameState.inventory[0, 1] > 0);
		}

		[Fact]
		public void TheListShowsEachCosmosAndPlayStartsTheGame()
		{
			var game = ToMenu();
			Generate(game, "Alpha", false);
			Generate(game, "Beta", true);
			game.Press('p');
			Assert.Equal(1, ProgramState.menuMode);
			// The list shows Beta before Alpha, the reverse of generation order, so index 1 after
			// DownArrow is Alpha.
			Assert.Equal(new[] {"Beta", "Alpha"}, GameState.cosmosInfos.Select(c => c.PrettyName));
			Assert.Equal(new[] {true, false}, GameState.cosmosInfos.Select(c => c.Doggos));
			Assert.All(GameState.cosmosInfos, c => Assert.Equal(WriteUtil.VERSION, c.Version));
			GameState.highlightedCosmos = 0;
			game.Press(ConsoleKey.DownArrow);
			Assert.Equal(1, GameState.highlightedCosmos);
			PlayHighlighted(game);
			Assert.Equal(5, ProgramState.mode);
			Assert.Equal("Alpha", GameState.cosmosName);
			Assert.False(GameState.doggos);
			Assert.Equal(0, GameState.inEntity); // at the home world
		}

		[Fact]
		public void ConfirmDeleteRemovesTheCosmosAndCancelKeepsIt()
		{
			var game = ToMenu();
			Generate(game, "Gamma", false);
			Generate(game, "Delta", false);
			game.Press('p');
			GameState.highlightedCosmos = 0;
			// X opens the confirmation in menu mode 5; C cancels back to the list, while S
			// confirms, removing the highlighted Delta from the list and its file from disk.
			game.Press('x');
			Assert.Equal(5, ProgramState.menuMode);
			game.Press('c');
			Assert.Equal(1, ProgramState.menuMode);
			Assert.Equal(2, GameState.cosmosInfos.Length);
			game.Press('x');
			game.Press('s');
			Assert.Equal(1, ProgramState.menuMode);
			Assert.Equal(new[] {"Gamma"}, GameState.cosmosInfos.Select(c => c.PrettyName));
			Assert.False(File.Exists(ReadUtil.GetPath("Delta")));
		}

		[Fact]
		public void SavingScreenWaitsForTheSaveAndLoadingBringsTheGameBack()
		{
			var game = ToMenu();
			Generate(game, "Epsilon", false);
			GameState.systems[0].entities[0].SetAir(5, 6, 105);
			GameState.chits = 4321;
			GameState.inSystem = 3;
			GameState.inEntity = 2;
			GameState.inventory[4, 0] = 39;
			GameState.transmissions.Add(new Transmission(0, 3, 0, 1, 2, "hello"));
			GameState.ships[0].orders.Add(new[] {7, 1, 2, 3, 0});
			// Mode 1 with a transition to 4 is the saving screen; the save thread is started by
			// hand, and frames run until the mode leaves 1 once the save is done.
			ProgramState.mode = 1;
			ProgramState.transitionToMode = 4;
			WriteUtil.saveThread = WriteUtil.GetNewSaveThread();
			WriteUtil.saveThread.Start();
			for (int i = 0; i < 2000 && ProgramState.mode == 1; i++)
				game.Frame();
			Assert.True(WriteUtil.saveThread.IsCompletedSuccessfully);
			Assert.Equal(4, ProgramState.mode);

			// Resetting drops the cosmos from memory, so everything checked after the load comes
			// from the file.
			WriteUtil.ResetGameState();
			Assert.Null(GameState.systems);
			game.Press('p');
			GameState.highlightedCosmos = 0;
			PlayHighlighted(game);
			Assert.Equal(5, ProgramState.mode);
			Assert.Equal(2, GameState.inEntity); // as saved, not as the menu's frames leave it
			Assert.Equal(105, GameState.systems[0].entities[0].GetAir(5, 6));
			Assert.Equal(4321, GameState.chits);
			Assert.Equal(3, GameState.inSystem);
			Assert.Equal(39, GameState.inventory[4, 0]);
			Assert.Equal("hello", GameState.transmissions.Last().text);
			Assert.Equal(new[] {7, 1, 2, 3, 0}, GameState.ships[0].orders.Last());
			Assert.Equal("Epsilon", GameState.cosmosName);
		}

		[Fact]
		public void UnreadableFilesAreLeftOutAndAFailedLoadWarns()
		{
			var game = ToMenu(() => {
				Directory.CreateDirectory(ReadUtil.GetSavesDirectory());
				// Three unreadable saves: plain text, five 0xff bytes, and a file with a valid
				// magic and version but a tick count past DateTime's range; GetAnyCosmos returning
				// false shows that none counts as a cosmos.
				File.WriteAllText(Path.Combine(ReadUtil.GetSavesDirectory(), "junk" + ReadUtil.SAVE_EXTENSION), "not a cosmos");
				File.WriteAllBytes(Path.Combine(ReadUtil.GetSavesDirectory(), "length" + ReadUtil.SAVE_EXTENSION), new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff });
				using (var writer = new BinaryWriter(File.Create(Path.Combine(ReadUtil.GetSavesDirectory(), "date" + ReadUtil.SAVE_EXTENSION))))
				{
					writer.Write(WriteUtil.MAGIC);
					writer.Write(WriteUtil.VERSION);
					writer.Write(long.MaxValue); // past DateTime's last tick
					writer.Write(false);
					writer.Write("Date");
				}
				Assert.False(ReadUtil.GetAnyCosmos());
			});
			Generate(game, "Zeta", false);
			game.Press('p');
			// Zeta's save is emptied after the list is read, so playing it fails: the mode stays 4
			// and a warning is set.
			File.WriteAllText(ReadUtil.GetPath("Zeta"), "");
			PlayHighlighted(game);
			Assert.Equal(4, ProgramState.mode);
			Assert.NotNull(ProgramState.warning);
		}
	}
}
