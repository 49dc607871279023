using System;
using System.Linq;
using Game;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// These tests share the static ProgramState and GameState, hence the assembly-wide switch
	/// above that runs tests one at a time.
	/// </summary>
	public class ShellTests
	{
		[Fact]
		public void SplashEndsByItselfAndTheIntroLeadsToTheMenu()
		{
			var game = new GameDriver();
			Assert.Equal(2, ProgramState.mode);
			// The 400-frame cap stops the test from hanging if the splash never ends.
			for (int i = 0; i < 400 && ProgramState.mode == 2; i++)
				game.Frame();
			Assert.Equal(3, ProgramState.mode); // no saved cosmos: the intro
			game.Press(ConsoleKey.Escape);
			Assert.Equal(4, ProgramState.mode);
			Assert.Equal(0, ProgramState.menuMode);
		}

		[Fact]
		public void CreditsOpenAndLeave()
		{
			var game = new GameDriver();
			game.ToMenu();
			game.Press('c');
			Assert.Equal(3, ProgramState.menuMode);
			game.Press('l');
			Assert.Equal(0, ProgramState.menuMode);
		}

		[Fact]
		public void OptionsChangeTheChosenSetting()
		{
			var game = new GameDriver();
			game.ToMenu();
			game.Press('o');
			Assert.Equal(4, ProgramState.menuMode);
			bool beeper = ProgramState.beeperOn;
			string[] options = ProgramState.isWindows ? Constant.WINDOWS_OPTIONS : Constant.LINUX_OPTIONS;
			// The option list differs between platforms, so "beeper" is found by name rather than
			// by index.
			while (options[ProgramState.optionsChoice] != "beeper")
				game.Press(ConsoleKey.DownArrow);
			game.Press(ConsoleKey.RightArrow);
			Assert.NotEqual(beeper, ProgramState.beeperOn);
			game.Press('l');
			Assert.Equal(0, ProgramState.menuMode);
		}

		// "Redraw the whole terminal" (on at the start) writes every cell each frame; off, only the cells that changed.
		// Flush writes the cells that the terminal shows: .ci/run names one (TERM) for its size
		[Fact]
		public void RedrawingTheWholeTerminalWritesEveryCellEachFrame()
		{
			new GameDriver();
			// "output" is a private static field reached by name. If it is renamed, GetField
			// returns null and SetValue throws.
			var output = typeof(Graphics2D).GetField("output", global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Static);
			var terminal = new global::System.IO.MemoryStream();
			output.SetValue(null, terminal);
			try
			{
				Graphics2D.Flush();
				long first = terminal.Length;
				Graphics2D.Flush();
				Assert.NotEqual(first, terminal.Length); // the same frame again
				// From here on, flushing an unchanged frame writes nothing.
				ProgramState.refreshLinuxTerminalOnDraw = false;
				long whole = terminal.Length;
				Graphics2D.Flush();
				Assert.Equal(whole, terminal.Length);
			}
			finally
			{
				// Set back to null even when an assertion fails, so later flushes don't write into
				// this stream.
				output.SetValue(null, null);
			}
		}

		// "Background entities" (on at the start) puts the system's other bodies in the sky behind the one seen from
		[Fact]
		public void BackgroundEntitiesShowTheSystemsOtherBodiesInTheSky()
		{
			new GameDriver();
			var system = new Game.System("Sky", 2, 0, 0, 0);
			Entity here = new Entity("Here", 7, 0, 40, 0), there = new Entity("There", 3, 0, 80, 90);
			system.entities = new[] { here, there };
			system.Tick();
			Graphics2D.Clear();
			SpaceDrawUtil.DrawBackground(system, here, true);
			// A body lands one column per 4 units of x and one row per 8 units of z away from
			// mid-screen. A body 40 right and 16 down would be 10 columns and 2 rows off.
			Assert.Equal('●', Graphics2D.screen[ProgramState.midScreenX + (there.x - here.x) / 4, ProgramState.midScreenY + (there.z - here.z) / 8].Character);
			Assert.Equal(1, Graphics2D.screen.Cast<Cell>().Count(cell => cell.Character == '●')); // not the body seen from
			ProgramState.drawBackgroundEntities = false;
			Graphics2D.Clear();
			SpaceDrawUtil.DrawBackground(system, here, true);
			Assert.DoesNotContain(Graphics2D.screen.Cast<Cell>(), cell => cell.Character == '●');
		}

		[Fact]
		public void QuitEndsTheProgram()
		{
			var game = new GameDriver();
			game.ToMenu();
			game.Press('q');
			Assert.Equal(0, ProgramState.mode);
		}

		[Fact]
		public void TextsFillTheirArgumentsAndKeepTemplatesWithout()
		{
			new GameDriver();
			Assert.EndsWith("{0}", ProgramState.language.GetText("received"));
			// With no arguments the template keeps "{0}", and with an argument the placeholder is
			// filled.
			Assert.Contains("7", ProgramState.language.GetText("received", 7));
		}
	}
}
