using System;
using Game;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class ShellTests
	{
		[Fact]
		public void SplashEndsByItselfAndTheIntroLeadsToTheMenu()
		{
			var game = new GameDriver();
			Assert.Equal(2, ProgramState.mode);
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
			while (options[ProgramState.optionsChoice] != "beeper")
				game.Press(ConsoleKey.DownArrow);
			game.Press(ConsoleKey.RightArrow);
			Assert.NotEqual(beeper, ProgramState.beeperOn);
			game.Press('l');
			Assert.Equal(0, ProgramState.menuMode);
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
			Assert.Contains("7", ProgramState.language.GetText("received", 7));
		}
	}
}
