using System;
using System.Diagnostics;

namespace Game
{
	/* The main menu (mode 4): the button bar, credits and options; the cosmos list, generation and delete windows
	 */
	class MenuProcessor
	{
		private readonly Input input;
		private readonly Beeper beeper;
		private long lastProcessTime = long.MinValue / 2;
		private long lastAnimationTime;

		public MenuProcessor(Input input, Beeper beeper)
		{
			this.input = input;
			this.beeper = beeper;
		}

		public void Process()
		{
			long now = ProgramUtil.GetMillis();
			if (now > lastProcessTime + 500)
			{
				Enter();
			}
			lastProcessTime = now;
			Animate();
			if (ProgramState.keyLock || ProgramState.typing || ProgramState.loading)
			{
				return;
			}
			switch (ProgramState.menuMode)
			{
				case 0: ProcessMainBar(); break;
				case 1: ProcessCosmosList(); break;
				case 2: ProcessGeneration(); break;
				case 3: ProcessCredits(); break;
				case 4: ProcessOptions(); break;
				case 5: ProcessConfirmDelete(); break;
			}
		}

		// On coming into the menu (it was not processed for a while)
		private void Enter()
		{
			Sdars.Reset();
			ProgramState.musicTrack = 1;
			ProgramState.menuTitlePosition = ProgramState.uiAnimation ? -8 : 2;
			ProgramState.menuButtonPosition = ProgramState.screenHeight - (ProgramState.uiAnimation ? -3 : 3);
			ProgramState.menuZoom = ProgramState.uiAnimation ? 1.5f : 1;
			GameState.windowScale = 1;
		}

		// Slides the title and the bar in, opens windows and zooms the planet back to the centre
		private void Animate()
		{
			long now = ProgramUtil.GetMillis();
			if (now < lastAnimationTime + 30)
			{
				return;
			}
			lastAnimationTime = now;
			if (ProgramState.menuTitlePosition < 2)
			{
				ProgramState.menuTitlePosition++;
			}
			if (ProgramState.menuButtonPosition > ProgramState.screenHeight - 3)
			{
				ProgramState.menuButtonPosition--;
			}
			GameState.windowScale = ProgramState.uiAnimation ? Math.Min(1, GameState.windowScale + 0.1f) : 1;
			ProgramState.menuZoom = Math.Max(1, ProgramState.menuZoom - 0.02f);
			if (ProgramState.savingTick > 0)
			{
				ProgramState.savingTick--;
			}
		}

		private void ProcessMainBar()
		{
			int action = Sdars.GetAction(Sdars.MAIN_MENU);
			if (action != -1)
			{
				GameState.displayMenuHelp = false;
			}
			switch (action)
			{
				case Sdars.ACTION_PLAY: Open(1); break;
				case Sdars.ACTION_GENERATE: Open(2); break;
				case Sdars.ACTION_TUTORIAL: StartTutorial(); break;
				case Sdars.ACTION_OPTIONS: Open(4); break;
				case Sdars.ACTION_CREDITS: Open(3); break;
				case Sdars.ACTION_QUIT:
					if (WriteUtil.saveThread.IsCompleted && WriteUtil.generationThread.IsCompleted)
					{
						ProgramState.mode = 0;
					}
					else
					{
						beeper.BeepError();
					}
					break;
				case Sdars.ACTION_DISCORD: OpenLink("discordAddress"); break;
				default:
					if (input.GetAnyKey())
					{
						GameState.displayMenuHelp = true;
					}
					break;
			}
		}

		private void ProcessCredits()
		{
			if (Sdars.GetAction(Sdars.CREDITS_MENU) == Sdars.ACTION_WEBSITE)
			{
				OpenLink("websiteAddress");
			}
			else if (input.lKey || input.escapeKey)
			{
				Open(0);
			}
		}

		private void ProcessOptions()
		{
			string[] options = GetOptions();
			if (input.lKey || input.escapeKey)
			{
				Open(0);
			}
			else if (input.upKey || input.wKey)
			{
				ProgramState.optionsChoice = (byte) ((ProgramState.optionsChoice + options.Length - 1) % options.Length);
				beeper.BeepMessage();
			}
			else if (input.downKey || input.sKey)
			{
				ProgramState.optionsChoice = (byte) ((ProgramState.optionsChoice + 1) % options.Length);
				beeper.BeepMessage();
			}
			else if (input.leftKey || input.aKey)
			{
				ChangeOption(options[ProgramState.optionsChoice], -1);
			}
			else if (input.rightKey || input.dKey || input.enterKey || input.spaceKey)
			{
				ChangeOption(options[ProgramState.optionsChoice], 1);
			}
		}

		private static string[] GetOptions()
		{
			if (ProgramState.isWindows)
			{
				return ProgramState.isUnity ? Constant.UNITY_OPTIONS : Constant.WINDOWS_OPTIONS;
			}
			return Constant.LINUX_OPTIONS;
		}

		private void ChangeOption(string option, int step)
		{
			switch (option)
			{
				case "language":
					int count = ProgramState.availableLanguages.Count;
					if (count == 0)
					{
						beeper.BeepError();
						return;
					}
					ProgramState.languageSelector = (byte) ((ProgramState.languageSelector + step + count) % count);
					InitialisationUtil.SwitchLanguage(ProgramState.availableLanguages[ProgramState.languageSelector]);
					break;
				case "forceQwerty": ProgramState.forceQwerty = !ProgramState.forceQwerty; break;
				case "autosave": ProgramState.autosaveInterval = ProgramState.autosaveInterval > 10000 ? 0 : 10 * 60 * 1000; break;
				case "playerDataObfuscated": ProgramState.obfuscatePlayerData = !ProgramState.obfuscatePlayerData; break;
				case "transitionCinematicsMode": ProgramState.transitionCinematicsMode = Cycle(ProgramState.transitionCinematicsMode, step, 0, 2); break;
				case "uiAnimation": ProgramState.uiAnimation = !ProgramState.uiAnimation; break;
				case "drawBackgroundEntities": ProgramState.drawBackgroundEntities = !ProgramState.drawBackgroundEntities; break;
				case "beeper": ProgramState.beeperOn = !ProgramState.beeperOn; break;
				case "beeperVolume": ProgramState.beeperVolume = Cycle(ProgramState.beeperVolume, step, 0, 2); break;
				case "refreshLinuxWindowOnDraw": ProgramState.refreshLinuxTerminalOnDraw = !ProgramState.refreshLinuxTerminalOnDraw; break;
				case "musicMode": ProgramState.musicMode = Cycle(ProgramState.musicMode, step, 0, 2); break;
				case "musicVolume": ProgramState.musicVolume = Cycle(ProgramState.musicVolume, step, 0, 2); break;
				case "neutralInterfaceColour": ProgramState.neutralInterfaceColour = Cycle(ProgramState.neutralInterfaceColour, step, 1, 15); break;
				case "actionInterfaceColour": ProgramState.actionInterfaceColour = Cycle(ProgramState.actionInterfaceColour, step, 1, 15); break;
				case "highlightCharacterMode": ProgramState.highlightCharacterMode = !ProgramState.highlightCharacterMode; break;
				case "fog": ProgramState.fogOn3d = !ProgramState.fogOn3d; break;
				case "renderMode": ProgramState.renderMode3d = Cycle(ProgramState.renderMode3d, step, 0, 2); break;
				case "simple3dEntities": ProgramState.simple3dEntities = !ProgramState.simple3dEntities; break;
				case "fullScreen": ProgramState.fullScreen = !ProgramState.fullScreen; break;
			}
			beeper.BeepAcknowledge();
		}

		private static byte Cycle(byte value, int step, int min, int max)
		{
			return (byte) Cycle((short) value, step, min, max);
		}

		private static short Cycle(short value, int step, int min, int max)
		{
			int range = max - min + 1;
			return (short) (min + ((value - min + step) % range + range) % range);
		}

		private void Open(byte menuMode)
		{
			ProgramState.menuMode = menuMode;
			GameState.windowScale = ProgramState.uiAnimation ? 0 : 1;
			GameState.displayMenuHelp = false;
			Sdars.Reset();
			beeper.BeepAcknowledge();
		}

		// Hands the address named by the text key to the desktop's opener; warns where there is none
		private void OpenLink(string addressKey)
		{
			string address = ProgramState.language.GetText(addressKey);
			if (string.IsNullOrWhiteSpace(address) || address == addressKey)
			{
				beeper.BeepError();
				ProgramUtil.Warn(ProgramState.language.GetText("noAddress"));
				return;
			}
			try
			{
				var start = new ProcessStartInfo("xdg-open", address) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
				global::System.Diagnostics.Process.Start(start)?.Dispose();
				beeper.BeepAcknowledge();
			}
			catch (global::System.ComponentModel.Win32Exception)
			{
				beeper.BeepError();
				ProgramUtil.Warn(ProgramState.language.GetText("cannotOpenAddress", address));
			}
		}

		private void ProcessCosmosList()
		{
			throw new NotImplementedException();
		}

		private void ProcessGeneration()
		{
			throw new NotImplementedException();
		}

		private void ProcessConfirmDelete()
		{
			throw new NotImplementedException();
		}

		private void StartTutorial()
		{
			throw new NotImplementedException();
		}
	}
}
