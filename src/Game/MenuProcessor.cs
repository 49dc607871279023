/*
 * Runs the main menu each frame. A gap of more than 500 ms since the last Process call counts as a
 * fresh entry and resets the title, bar and zoom animation. Each call then advances the 30 ms
 * animation and finishes a load that Play asked for on the previous frame. Unless keys are locked,
 * text is being typed or a load is running, the frame goes to the handler chosen by
 * ProgramState.menuMode. Open switches between these windows. Quitting, playing and generating all
 * wait until WriteUtil's saveThread and generationThread have completed.
 */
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
		/// <summary>
		/// Starts far in the past so that the first Process call runs Enter.
		/// </summary>
		private long lastProcessTime = long.MinValue / 2;
		private long lastAnimationTime;
		/// <summary>
		/// Set by Play and read by Load on the following frame.
		/// </summary>
		private CosmosInfo loadingCosmos;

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
			// Updated on every call, so Enter runs only after a pause in menu frames, such as on
			// coming back from another mode.
			lastProcessTime = now;
			Animate();
			if (ProgramState.loading)
			{
				Load();
			}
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
			// With animation on, the title starts at −8 and the bar 3 rows below the screen, so
			// they slide in over 10 and 6 ticks of 30 ms. Zoom falls from 1.5 by 0.02 a tick,
			// taking 25 ticks. With animation off, all three start at rest.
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
			// Open sets the scale to 0 when animating, so a window grows to full size in 10 ticks.
			GameState.windowScale = ProgramState.uiAnimation ? Math.Min(1, GameState.windowScale + 0.1f) : 1;
			ProgramState.menuZoom = Math.Max(1, ProgramState.menuZoom - 0.02f);
			// Counted down here; ProcessGeneration refuses G until it reaches zero.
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
			// Any chosen action hides the help; a key press that picks no action shows it.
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
				// Adding options.Length keeps the value non-negative, so moving up from the first
				// option wraps to the last.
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
					// Adding count keeps a step of −1 non-negative: with 3 languages, selector 0
					// goes to 2.
					ProgramState.languageSelector = (byte) ((ProgramState.languageSelector + step + count) % count);
					InitialisationUtil.SwitchLanguage(ProgramState.availableLanguages[ProgramState.languageSelector]);
					break;
				case "forceQwerty": ProgramState.forceQwerty = !ProgramState.forceQwerty; break;
				// Toggles between 0 and ten minutes: a value above 10 000 ms becomes 0, and any
				// other value becomes 600 000.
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
			// Every option name acknowledges, including names that match no case; only the empty
			// language list returns early with an error beep.
			beeper.BeepAcknowledge();
		}

		private static byte Cycle(byte value, int step, int min, int max)
		{
			// Goes through the short version; results stay within min to max, so they fit back
			// into a byte.
			return (byte) Cycle((short) value, step, min, max);
		}

		private static short Cycle(short value, int step, int min, int max)
		{
			int range = max - min + 1;
			// The second modulo corrects C#'s negative remainders. For colours 1 to 15 the range
			// is 15: value 1 with step −1 gives ((−1 % 15) + 15) % 15 = 14, so 15, and value 15
			// with step +1 gives 0, so 1.
			return (short) (min + ((value - min + step) % range + range) % range);
		}

		private void Open(byte menuMode)
		{
			if (menuMode == 1)
			{
				GameState.cosmosInfos = ReadUtil.GetCosmosInfos();
				// The list is reread each time, so the highlight is clamped in case it shrank
				// after a delete. Math.Max keeps the upper bound at least 0, because Math.Clamp
				// throws when max is below min; an empty list gives 0.
				GameState.highlightedCosmos = Math.Clamp(GameState.highlightedCosmos, 0, Math.Max(0, GameState.cosmosInfos.Length - 1));
			}
			else if (menuMode == 2 && GameState.desiredCosmosName == null)
			{
				NewCosmosName();
			}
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
			// GetText returns the key itself when no text exists, so an equal result means no
			// address is configured.
			if (string.IsNullOrWhiteSpace(address) || address == addressKey)
			{
				beeper.BeepError();
				ProgramUtil.Warn(ProgramState.language.GetText("noAddress"));
				return;
			}
			try
			{
				// Output and errors go to pipes rather than the console. The process object is
				// disposed at once, and the opened program is not waited on.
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

		// ↑/↓ choose, Enter or Space play, X or Backspace delete, G generation, L leave
		private void ProcessCosmosList()
		{
			int count = GameState.cosmosInfos.Length;
			if (input.gKey)
			{
				Open(2);
			}
			else if (input.lKey || input.escapeKey)
			{
				Open(0);
			}
			else if (count == 0)
			{
				return;
			}
			else if (input.upKey || input.wKey)
			{
				// Wraps both ways: with 4 cosmoses, up from 0 goes to 3.
				GameState.highlightedCosmos = (GameState.highlightedCosmos + count - 1) % count;
				beeper.BeepMessage();
			}
			else if (input.downKey || input.sKey)
			{
				GameState.highlightedCosmos = (GameState.highlightedCosmos + 1) % count;
				beeper.BeepMessage();
			}
			else if (input.enterKey || input.spaceKey)
			{
				Play(GameState.cosmosInfos[GameState.highlightedCosmos]);
			}
			else if (input.xKey || input.backSpaceKey)
			{
				Open(5);
			}
		}

		// The loading box shows from this frame; the next frame loads
		private void Play(CosmosInfo cosmos)
		{
			if (!WriteUtil.generationThread.IsCompleted || !WriteUtil.saveThread.IsCompleted)
			{
				beeper.BeepError();
				return;
			}
			beeper.BeepAcknowledge();
			ProgramState.loading = true;
			loadingCosmos = cosmos;
		}

		// After Processor's menu frame has reset the body position, so that the loaded one stays; then the game starts
		private void Load()
		{
			// Cleared first, so a failed load leaves the menu taking input again on the cosmos
			// list.
			ProgramState.loading = false;
			try
			{
				ReadUtil.Load(loadingCosmos);
			}
			catch (Exception)
			{
				// not a cosmos, or one saved by another build
				beeper.BeepError();
				ProgramUtil.Warn(ProgramState.language.GetText("loadFailed", loadingCosmos.PrettyName));
				return;
			}
			Sdars.Reset();
			ProgramUtil.ResetAutosave();
			// Mode 5 with transitionStage 0 hands over from the menu into the game.
			ProgramState.transitionStage = 0;
			ProgramState.mode = 5;
		}

		// R new name, C cattos, D doggos, G generate (and save), P the list, L leave
		private void ProcessGeneration()
		{
			if (input.lKey || input.escapeKey)
			{
				Open(0);
			}
			else if (input.pKey)
			{
				Open(1);
			}
			else if (!WriteUtil.generationThread.IsCompleted || !WriteUtil.saveThread.IsCompleted)
			{
				return;
			}
			else if (input.rKey)
			{
				NewCosmosName();
				beeper.BeepMessage();
			}
			else if (input.cKey || input.dKey)
			{
				// The flag follows D alone, so C sets it false and pressing both keys picks D.
				GameState.doggos = input.dKey;
				beeper.BeepMessage();
			}
			else if (input.gKey && ProgramState.savingTick <= 0)
			{
				beeper.BeepAcknowledge();
				// Both are cleared before the new generation starts, and the new generation
				// replaces WriteUtil.generationThread.
				GameState.justGenerated = false;
				GameState.cosmosReadout = null;
				WriteUtil.generationThread = WriteUtil.GetNewGenerationThread(GameState.desiredCosmosName, GameState.doggos);
			}
		}

		private static void NewCosmosName()
		{
			GameState.desiredCosmosName = CosmosGenerator.GetRandomName();
			// Marks whether a save file already exists at the path for this name.
			GameState.cosmosNameJustUsed = global::System.IO.File.Exists(ReadUtil.GetPath(GameState.desiredCosmosName));
		}

		// S deletes the highlighted cosmos, C or L go back to the list
		private void ProcessConfirmDelete()
		{
			if (input.sKey)
			{
				// Open(1) then rereads the list and clamps the highlight to the shorter list.
				WriteUtil.Delete(GameState.cosmosInfos[GameState.highlightedCosmos]);
				Open(1);
			}
			else if (input.cKey || input.lKey || input.escapeKey)
			{
				Open(1);
			}
		}

		private void StartTutorial()
		{
			TutorialUtil.Start();
		}
	}
}
