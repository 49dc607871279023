/*
 * Draws the game's main menu each frame from shared ProgramState and GameState values: a space
 * background with a zoomed planet, the title and a row of hotkey buttons, and then either a
 * loading overlay or one window picked by ProgramState.menuMode. Draw is the only public entry
 * point, and it hands off to the private helpers that draw the cosmos list, the generation form,
 * the options, the credits and the delete confirmation. This renderer only reads state, except for
 * three fields that keep a small animated crew preview going from one frame to the next. Save and
 * generation progress is read from the Status of WriteUtil's save and generation tasks, so the
 * screen follows background work without waiting on it.
 */
using System;

namespace Game{


	/// <summary>
	/// Renders the menu screens and keeps only the preview animation state; all other input comes
	/// from static game and program state.
	/// </summary>
	internal class MenuRenderer{

		/// <summary>
		/// Species shown the last time the generation form was drawn, so a switch between the two
		/// can be seen and a new frame picked at once; it starts false.
		/// </summary>
		private bool lastDoggos;
		/// <summary>
		/// Crew frame currently shown in the generation preview; it stays 0 until a fidget roll or
		/// a species change picks another.
		/// </summary>
		private byte speciesFrame;
		/// <summary>
		/// Time in milliseconds of the last fidget roll, taken from ProgramUtil.GetMillis.
		/// </summary>
		private long lastFidgetTime;
		/// <summary>
		/// One Random per renderer, reused across frames for the fidget rolls.
		/// </summary>
		private readonly Random random;

		public MenuRenderer(){
			random = new Random();
		}

		/// <summary>
		/// Draws nothing at all until GameState.menuSystem is set. The order matters because each
		/// layer draws over the one before: background, planet, menu bar, then the mode window or
		/// loading overlay, and the help banner and footer last.
		/// </summary>
		public void Draw(){
			if(GameState.menuSystem != null){
				SpaceDrawUtil.DrawBackground(GameState.menuSystem, GameState.menuPlanet, true);
				// The planet's centre is the screen midpoint multiplied by menuZoom, so it moves
				// along with the zoom factor.
				SpaceDrawUtil.DrawScaledRoundEntity(GameState.menuPlanet, (int) (ProgramState.midScreenX * ProgramState.menuZoom), (int) (ProgramState.midScreenY * ProgramState.menuZoom),  true, ProgramState.menuZoom);
				DrawMenuBar();
				// While loading, the small loading box replaces every mode window.
				if(ProgramState.loading){
					Graphics2D.DrawRoundedBox(ProgramState.actionInterfaceColour, ProgramState.midScreenX - 10, ProgramState.midScreenY - 2, ProgramState.midScreenX + 10, ProgramState.midScreenY + 9);
					// The label is centred by shifting left half its length plus 3 for the
					// button's padding; for a 7-character label that is 7/2 = 3, so it starts at
					// midScreenX - 6.
					UiDrawUtil.DrawButton(ProgramState.language.GetText("loading"), 0, ProgramState.midScreenX - ProgramState.language.GetText("loading").Length / 2 - 3, ProgramState.midScreenY, 2);
					UiDrawUtil.DrawLoadingSpinner(ProgramState.midScreenX - 2, ProgramState.midScreenY + 5);
				} else {
					// Each window's contents are drawn only once windowScale passes 0.9, which
					// keeps text off a window that is still small. A menuMode outside 0–5 draws no
					// window.
					switch(ProgramState.menuMode){
						case 0:
							// Mode 0 has no window; a single line of text sits two rows above the
							// button row.
							Graphics2D.DrawCentreText(ProgramState.language.GetText("discord"), ProgramState.midScreenX, (int) ProgramState.menuButtonPosition - 2, 'd');
							break;
						case 1:
							UiDrawUtil.DrawWindow(ProgramState.language.GetText("chooseCosmos"), ProgramState.actionInterfaceColour, 10, 10, ProgramState.screenWidth - 10, ProgramState.screenHeight - 10);
							if(GameState.windowScale > 0.9f){
								DrawCosmosList();
							}
							break;
						case 2:
							UiDrawUtil.DrawWindow(ProgramState.language.GetText("generateCosmos"), ProgramState.actionInterfaceColour, 10, 10, ProgramState.screenWidth - 10, ProgramState.screenHeight - 10);
							if(GameState.windowScale > 0.9f){
								DrawGeneration();
							}
							break;
						case 4:
							// The options window ends at screenHeight - 8, two rows lower than the
							// others, which leaves room for its longer list.
							UiDrawUtil.DrawWindow(ProgramState.language.GetText("options"), ProgramState.actionInterfaceColour, 10, 10, ProgramState.screenWidth - 10, ProgramState.screenHeight - 8);
							if(GameState.windowScale > 0.9f){
								DrawOptions(ProgramState.midScreenX - 1, 13);
							}
							break;
						case 3:
							UiDrawUtil.DrawWindow(ProgramState.language.GetText("credits"), ProgramState.actionInterfaceColour, 10, 10, ProgramState.screenWidth - 10, ProgramState.screenHeight - 10);
							if(GameState.windowScale > 0.9f){
								DrawCredits();
							}
							break;
						case 5:
							UiDrawUtil.DrawWindow(ProgramState.language.GetText("confirmDelete"), ProgramState.actionInterfaceColour, 10, 10, ProgramState.screenWidth - 10, ProgramState.screenHeight - 10);
							if(GameState.windowScale > 0.9f){
								DrawConfirmDelete();
							}
							break;
					}
				}
				if(GameState.displayMenuHelp){
					UiDrawUtil.DrawButton(ProgramState.language.GetText("menuHelp"), ProgramState.actionInterfaceColour, ProgramState.midScreenX - (ProgramState.language.GetText("menuHelp").Length / 2) - 2, 1, 2);
				}
				// The version and credits footer sit on the row at screenHeight - 5, with the
				// version on the left and the credits right-aligned.
				Graphics2D.DrawText(WriteUtil.VERSION, 0, ProgramState.screenHeight - 4 - 1);
				Graphics2D.DrawRightText(ProgramState.language.GetText("credits1") + " " + ProgramState.language.GetText("credits2"), ProgramState.screenWidth - 1, ProgramState.screenHeight - 4 - 1);
			}
		}

		/// <summary>
		/// Draws the title image and the hotkey buttons for the current menuMode along
		/// ProgramState.menuButtonPosition, then a status badge in the top-left corner.
		/// </summary>
		private void DrawMenuBar(){
			ImageDrawUtil.DrawImage(Resource.title, ProgramState.midScreenX - 32, (int) ProgramState.menuTitlePosition);
			switch(ProgramState.menuMode){
				case 0:
					// In mode 0 the buttons start at columns 0, 24, 48 and 72, each 24 columns
					// apart, and the quit button is placed 24 columns in from the right edge.
					UiDrawUtil.DrawMenuButton(ProgramState.actionInterfaceColour, Colour.Brighten(ProgramState.actionInterfaceColour), ProgramState.language.GetText("play"), 'p', 0, (int) ProgramState.menuButtonPosition, true);
					UiDrawUtil.DrawMenuButton(ProgramState.actionInterfaceColour, Colour.Brighten(ProgramState.actionInterfaceColour), ProgramState.language.GetText("tutorial"), 't', 24, (int) ProgramState.menuButtonPosition, true);
					UiDrawUtil.DrawMenuButton(ProgramState.actionInterfaceColour, Colour.Brighten(ProgramState.actionInterfaceColour), ProgramState.language.GetText("options"), 'o', 48, (int) ProgramState.menuButtonPosition, true);
					UiDrawUtil.DrawMenuButton(ProgramState.actionInterfaceColour, Colour.Brighten(ProgramState.actionInterfaceColour), ProgramState.language.GetText("credits"), 'c', 72, (int) ProgramState.menuButtonPosition, true);
					// The quit button uses fixed colours 12 and 15, and its last flag is false
					// while the save task is running.
					UiDrawUtil.DrawMenuButton(12, 15, ProgramState.language.GetText("quit"), 'q', ProgramState.screenWidth - 24, (int) ProgramState.menuButtonPosition, WriteUtil.saveThread.Status != global::System.Threading.Tasks.TaskStatus.Running);
					break;
				case 1:
					UiDrawUtil.DrawMenuButton(ProgramState.actionInterfaceColour, Colour.Brighten(ProgramState.actionInterfaceColour), ProgramState.language.GetText("generation"), 'g', 24, (int) ProgramState.menuButtonPosition, true);
					UiDrawUtil.DrawMenuButton(ProgramState.actionInterfaceColour, Colour.Brighten(ProgramState.actionInterfaceColour), ProgramState.language.GetText("leave"), 'l', ProgramState.screenWidth - 24, (int) ProgramState.menuButtonPosition, true);
					break;
				case 2:
					UiDrawUtil.DrawMenuButton(ProgramState.actionInterfaceColour, Colour.Brighten(ProgramState.actionInterfaceColour), ProgramState.language.GetText("play"), 'p', 0, (int) ProgramState.menuButtonPosition, true);
					UiDrawUtil.DrawMenuButton(ProgramState.actionInterfaceColour, Colour.Brighten(ProgramState.actionInterfaceColour), ProgramState.language.GetText("leave"), 'l', ProgramState.screenWidth - 24, (int) ProgramState.menuButtonPosition, true);
					break;
				case 4:
					UiDrawUtil.DrawMenuButton(ProgramState.actionInterfaceColour, Colour.Brighten(ProgramState.actionInterfaceColour), ProgramState.language.GetText("leave"), 'l', ProgramState.screenWidth - 24, (int) ProgramState.menuButtonPosition, true);
					break;
				case 3:
					UiDrawUtil.DrawMenuButton(ProgramState.actionInterfaceColour, Colour.Brighten(ProgramState.actionInterfaceColour), ProgramState.language.GetText("leave"), 'l', ProgramState.screenWidth - 24, (int) ProgramState.menuButtonPosition, true);
					break;
				case 5:
					UiDrawUtil.DrawMenuButton(ProgramState.actionInterfaceColour, Colour.Brighten(ProgramState.actionInterfaceColour), ProgramState.language.GetText("leave"), 'l', ProgramState.screenWidth - 24, (int) ProgramState.menuButtonPosition, true);
					break;
			}
			// The generation badge wins over the saving badge, so "saving" is shown only while no
			// generation task is running.
			if(WriteUtil.generationThread.Status == global::System.Threading.Tasks.TaskStatus.Running){
				UiDrawUtil.DrawButton(ProgramState.language.GetText("generating"), ProgramState.actionInterfaceColour, 1, 1, 4);
			}
			else if(WriteUtil.saveThread.Status == global::System.Threading.Tasks.TaskStatus.Running){
				UiDrawUtil.DrawButton(ProgramState.language.GetText("saving"), ProgramState.actionInterfaceColour, 1, 1, 4);
			}
		}

		/// <summary>
		/// Lists the saved cosmoses in a scrolling window of at most five rows around
		/// GameState.highlightedCosmos, or a notice when there are none.
		/// </summary>
		private void DrawCosmosList(){
			int i = 0;
			int drawn = 0;
			if(GameState.cosmosInfos.Length == 0){
				Graphics2D.DrawCentreText(ProgramState.language.GetText("noCosmos"), ProgramState.midScreenX, ProgramState.midScreenY);
			}
			else{
				// The window covers highlightedCosmos - 2 to + 2, with the top held at 0 and the
				// bottom held at 4 or more. A highlight of 0 shows rows 0–4, and a highlight of 7
				// shows rows 5–9. With 10 entries and a highlight of 9 the range is 7–11, so only
				// 3 rows are drawn.
				int topEnd = GameState.highlightedCosmos - 2;
				int bottomEnd = GameState.highlightedCosmos + 2;
				if(topEnd < 0){
					topEnd = 0;
				}
				if(bottomEnd < 4){
					bottomEnd = 4;
				}
				// i is the position in the list and drawn is the screen row. Rows are 6 apart
				// starting at halfMidScreenY, so the first entry in range always lands on the top
				// row.
				foreach(CosmosInfo cosmosInfo in GameState.cosmosInfos){
					if(i >= topEnd && i <= bottomEnd){
						UiDrawUtil.DrawCosmosInfo(cosmosInfo.PrettyName, cosmosInfo.Version, cosmosInfo.PrettyDate, cosmosInfo.Doggos, ProgramState.halfMidScreenX, ProgramState.halfMidScreenY + (drawn * 6), GameState.highlightedCosmos == i);
						drawn++;
					}
					i++;
				}
				Graphics2D.DrawCentreText(ProgramState.language.GetText("cosmosListHelp"), ProgramState.midScreenX, ProgramState.screenHeight - 12);
			}
		}

		/// <summary>
		/// Draws the new-cosmos form: name field, species choice with an animated crew preview,
		/// generate or save status, the generator log and the readout.
		/// </summary>
		private void DrawGeneration(){
			long milliseconds = ProgramUtil.GetMillis();
			// Every 500 ms there is a 1-in-10 chance of a new preview frame, which works out to a
			// change about every 5 seconds on average. lastFidgetTime moves on whether or not the
			// roll succeeds.
			if(milliseconds >= lastFidgetTime + 500){
				if(random.Next(10) == 0){
					speciesFrame = CrewUtil.GetRandomFrame(GameState.doggos ? (byte) 7 : (byte) 1);
				}
				lastFidgetTime = milliseconds;
			}
			// A change of species picks a new frame right away instead of waiting for a roll.
			// Because lastDoggos starts false, this also runs on the first draw if doggos is
			// already set.
			if(GameState.doggos != lastDoggos){
				speciesFrame = CrewUtil.GetRandomFrame(GameState.doggos ? (byte) 7 : (byte) 1);
				lastDoggos = GameState.doggos;
			}
			Graphics2D.DrawRightText(ProgramState.language.GetText("cosmosName"), ProgramState.midScreenX - 1, 12);
			Graphics2D.DrawText(GameState.desiredCosmosName, ProgramState.midScreenX + 1, 12);
			Graphics2D.DrawText(ProgramState.language.GetText("newCosmosName"), ProgramState.midScreenX + 1, 13, 'r');
			Graphics2D.DrawRightText(ProgramState.language.GetText("playAs"), ProgramState.midScreenX - 1, 15);
			Graphics2D.DrawText(ProgramState.language.GetText("cattos"), ProgramState.midScreenX + 1, 15, 'c');
			Graphics2D.DrawText(ProgramState.language.GetText("doggos"), ProgramState.midScreenX + (ProgramState.language.GetText("cattos").Length) + 3, 15, 'd');
			// The arrow sits one column left of the chosen label. Cattos starts at midScreenX + 1,
			// so its arrow is at midScreenX. Doggos starts at midScreenX + length + 3, so its
			// arrow is at midScreenX + length + 2.
			Graphics2D.DrawCharacter(4, '→', GameState.doggos ? ProgramState.midScreenX + (ProgramState.language.GetText("cattos").Length) + 2 : ProgramState.midScreenX, 15);
			// A rounded frame from midScreenX + 29 to + 37 holds an inner box filled with colour 0
			// from + 30 to + 36, and the crew frame is drawn at the inner box's top-left corner.
			Graphics2D.DrawRoundedBox(ProgramState.actionInterfaceColour, ProgramState.midScreenX + 29, 12, ProgramState.midScreenX + 37, 18);
			Graphics2D.DrawBox(0, ProgramState.midScreenX + 30, 13, ProgramState.midScreenX + 36, 17);
			ImageDrawUtil.DrawCharacterFrame(speciesFrame, ProgramState.midScreenX + 30, 13);
			if(WriteUtil.generationThread.Status == global::System.Threading.Tasks.TaskStatus.Running){
				Graphics2D.DrawRoundedBox(ProgramState.actionInterfaceColour, ProgramState.midScreenX - 15, ProgramState.midScreenY + 5, ProgramState.midScreenX + 15, ProgramState.midScreenY + 16);
				UiDrawUtil.DrawButton(ProgramState.language.GetText("generating"), 0, ProgramState.midScreenX - ProgramState.language.GetText("generating").Length / 2 - 3, ProgramState.midScreenY + 7, 2);
				UiDrawUtil.DrawLoadingSpinner(ProgramState.midScreenX - 2, ProgramState.midScreenY + 12);
			}
			else if(WriteUtil.saveThread.Status == global::System.Threading.Tasks.TaskStatus.Running){
				Graphics2D.DrawRoundedBox(ProgramState.actionInterfaceColour, ProgramState.midScreenX - 10, ProgramState.midScreenY + 5, ProgramState.midScreenX + 10, ProgramState.midScreenY + 16);
				UiDrawUtil.DrawButton(ProgramState.language.GetText("saving"), 0, ProgramState.midScreenX - ProgramState.language.GetText("saving").Length / 2 - 3, ProgramState.midScreenY + 7, 2);
				UiDrawUtil.DrawLoadingSpinner(ProgramState.midScreenX - 2, ProgramState.midScreenY + 12);
			}
			else{
				// Outside both running states, the generate button shows only once
				// ProgramState.savingTick has reached 0 or below. Its label becomes
				// "regenerateCosmos" after the name was just used.
				if(ProgramState.savingTick <= 0 && WriteUtil.saveThread.Status != global::System.Threading.Tasks.TaskStatus.Running && WriteUtil.generationThread.Status != global::System.Threading.Tasks.TaskStatus.Running){
					UiDrawUtil.DrawButton(ProgramState.language.GetText(GameState.cosmosNameJustUsed ? "regenerateCosmos" : "generateCosmos"), ProgramState.actionInterfaceColour, ProgramState.midScreenX - ProgramState.language.GetText("generateCosmos").Length / 2, 17, 0, 'g');
				}
				// After a generation has finished, this prompt offers the way to the cosmos list.
				if(GameState.justGenerated){
					UiDrawUtil.DrawButton(ProgramState.language.GetText("cosmosListPrompt"), ProgramState.actionInterfaceColour, ProgramState.midScreenX - ProgramState.language.GetText("cosmosListPrompt").Length / 2, ProgramState.midScreenY + 7, 1, 'p');
				}
			}
			// The log box is drawn only when GetMessages returns an array whose first entry is
			// set. The loop reads indices 0 to 11, so the array must hold at least 12 entries; any
			// of those may be null and is then skipped.
			string[] cosmosLog = CosmosGenerator.GetMessages();
			if(cosmosLog != null && cosmosLog[0] != null){
				Graphics2D.DrawRoundedBox(ProgramState.actionInterfaceColour, 12, ProgramState.midScreenY + 2 - 12, ProgramState.midScreenX, ProgramState.midScreenY + 4);
				Graphics2D.DrawBox(0, 14, ProgramState.midScreenY + 3 - 12, ProgramState.midScreenX - 2, ProgramState.midScreenY + 3);
				for(int i = 0; i < 12; i++){
					if(cosmosLog[i] != null){
						// Entry i is drawn at midScreenY + 2 - i, so entry 0 is on the bottom row
						// and entry 11 is at midScreenY - 9, inside the inner box.
						Graphics2D.DrawText(cosmosLog[i], 14, ProgramState.midScreenY + 2 - i);
					}
				}
			}
			if(GameState.cosmosReadout != null && GameState.cosmosReadout.Length > 0){
				// The readout is placed left of the right edge by 13 columns plus the length of
				// the readout title text.
				UiDrawUtil.DrawMultilineButton(GameState.cosmosReadout, ProgramState.actionInterfaceColour, 0, ProgramState.screenWidth - 13 - ProgramState.language.GetText("generationReadoutTitle").Length, ProgramState.midScreenY - 10, 2);
			}
		}

		/// <summary>
		/// Draws the options list for this platform, two rows per entry starting at row y. The
		/// label is right-aligned at column x. A value is drawn at x + 4, or a traffic light at x +
		/// 4 with its text at x + 6.
		/// </summary>
		private void DrawOptions(int x, int y){
			string[] options;
			// isUnity is checked only on Windows; every non-Windows build gets LINUX_OPTIONS.
			if(ProgramState.isWindows){
				if(ProgramState.isUnity){
					options = Constant.UNITY_OPTIONS;
				}
				else{
					options = Constant.WINDOWS_OPTIONS;
				}
			}
			else{
				options = Constant.LINUX_OPTIONS;
			}
			// loopNumber is both the row index and the index that is compared with
			// ProgramState.optionsChoice. After the loop it equals the number of options.
			byte loopNumber = 0;
			bool drawExample = false;
			foreach(string option in options){
				Graphics2D.DrawRightText(ProgramState.language.GetText(option), x, y + loopNumber * 2);
				// Keys with no matching case still get their label but no value.
				switch(option){
					case "language":
						if(ProgramState.availableLanguages.Count > 0){
							// languageSelector must be a valid index into availableLanguages. The
							// flag is drawn one row above the text, at x + halfMidScreenX.
							string language = ProgramState.availableLanguages[ProgramState.languageSelector];
							Graphics2D.DrawText(language, x + 4, y + loopNumber * 2);
							UiDrawUtil.DrawFlag(language, x + ProgramState.halfMidScreenX, y + loopNumber * 2 - 1);
						}
						else{
							Graphics2D.DrawText(ProgramState.language.GetText("noLanguages"), x + 4, y + loopNumber * 2);
						}
						break;
					case "forceQwerty":
						UiDrawUtil.DrawTrafficLight(ProgramState.forceQwerty, x + 4, y + loopNumber * 2);
						Graphics2D.DrawText(LanguageUtil.GetOnOffString(ProgramState.forceQwerty), x + 6, y + loopNumber * 2);
						break;
					case "autosave":
						// Autosave counts as on only when autosaveInterval is above 10000; a value
						// of 10000 or less shows as off.
						UiDrawUtil.DrawTrafficLight(ProgramState.autosaveInterval > 10000, x + 4, y + loopNumber * 2);
						Graphics2D.DrawText(LanguageUtil.GetOnOffString(ProgramState.autosaveInterval > 10000), x + 6, y + loopNumber * 2);
						break;
					case "playerDataObfuscated":
						UiDrawUtil.DrawTrafficLight(ProgramState.obfuscatePlayerData, x + 4, y + loopNumber * 2);
						Graphics2D.DrawText(LanguageUtil.GetOnOffString(ProgramState.obfuscatePlayerData), x + 6, y + loopNumber * 2);
						break;
					case "transitionCinematicsMode":
						UiDrawUtil.DrawTrafficLight(ProgramState.transitionCinematicsMode, x + 4, y + loopNumber * 2);
						switch(ProgramState.transitionCinematicsMode){
							// Three-state settings pass the number itself to DrawTrafficLight, and
							// any value outside 1–2 falls to the default and shows the same text
							// as 0. The same applies to the volume, music and render-mode cases
							// below.
							case 0: default: Graphics2D.DrawText(ProgramState.language.GetText("off"), x + 6, y + loopNumber * 2);break;
							case 1: Graphics2D.DrawText(ProgramState.language.GetText("doors"), x + 6, y + loopNumber * 2);break;
							case 2: Graphics2D.DrawText(ProgramState.language.GetText("zoom"), x + 6, y + loopNumber * 2);break;
						}
						break;
					case "uiAnimation":
						UiDrawUtil.DrawTrafficLight(ProgramState.uiAnimation, x + 4, y + loopNumber * 2);
						Graphics2D.DrawText(LanguageUtil.GetOnOffString(ProgramState.uiAnimation), x + 6, y + loopNumber * 2);
						break;
					case "drawBackgroundEntities":
						UiDrawUtil.DrawTrafficLight(ProgramState.drawBackgroundEntities, x + 4, y + loopNumber * 2);
						Graphics2D.DrawText(LanguageUtil.GetOnOffString(ProgramState.drawBackgroundEntities), x + 6, y + loopNumber * 2);
						break;
					case "beeper":
						UiDrawUtil.DrawTrafficLight(ProgramState.beeperOn, x + 4, y + loopNumber * 2);
						Graphics2D.DrawText(LanguageUtil.GetOnOffString(ProgramState.beeperOn), x + 6, y + loopNumber * 2);
						break;
					case "beeperVolume":
						UiDrawUtil.DrawTrafficLight(ProgramState.beeperVolume, x + 4, y + loopNumber * 2);
						switch(ProgramState.beeperVolume){
							case 0: default: Graphics2D.DrawText(ProgramState.language.GetText("low"), x + 6, y + loopNumber * 2);break;
							case 1: Graphics2D.DrawText(ProgramState.language.GetText("medium"), x + 6, y + loopNumber * 2);break;
							case 2: Graphics2D.DrawText(ProgramState.language.GetText("high"), x + 6, y + loopNumber * 2);break;
						}
						break;
					case "refreshLinuxWindowOnDraw":
						UiDrawUtil.DrawTrafficLight(ProgramState.refreshLinuxTerminalOnDraw, x + 4, y + loopNumber * 2);
						Graphics2D.DrawText(LanguageUtil.GetOnOffString(ProgramState.refreshLinuxTerminalOnDraw), x + 6, y + loopNumber * 2);
						break;
					case "musicMode":
						UiDrawUtil.DrawTrafficLight(ProgramState.musicMode, x + 4, y + loopNumber * 2);
						switch(ProgramState.musicMode){
							case 0: default: Graphics2D.DrawText(ProgramState.language.GetText("off"), x + 6, y + loopNumber * 2);break;
							case 1: Graphics2D.DrawText(ProgramState.language.GetText("cycle"), x + 6, y + loopNumber * 2);break;
							case 2: Graphics2D.DrawText(ProgramState.language.GetText("dynamic"), x + 6, y + loopNumber * 2);break;
						}
						break;
					case "musicVolume":
						UiDrawUtil.DrawTrafficLight(ProgramState.musicVolume, x + 4, y + loopNumber * 2);
						switch(ProgramState.musicVolume){
							case 0: default: Graphics2D.DrawText(ProgramState.language.GetText("low"), x + 6, y + loopNumber * 2);break;
							case 1: Graphics2D.DrawText(ProgramState.language.GetText("medium"), x + 6, y + loopNumber * 2);break;
							case 2: Graphics2D.DrawText(ProgramState.language.GetText("high"), x + 6, y + loopNumber * 2);break;
						}
						break;
					case "neutralInterfaceColour":
						Graphics2D.DrawText(ProgramState.language.GetColourName(ProgramState.neutralInterfaceColour), x + 4, y + loopNumber * 2);
						// The example panel is shown only while the cursor is on one of the
						// interface-colour rows, or on the highlight row below, so the preview
						// follows the row being changed.
						if(ProgramState.optionsChoice == loopNumber){
							drawExample = true;
						}
						break;
					case "actionInterfaceColour":
						Graphics2D.DrawText(ProgramState.language.GetColourName(ProgramState.actionInterfaceColour), x + 4, y + loopNumber * 2);
						if(ProgramState.optionsChoice == loopNumber){
							drawExample = true;
						}
						break;
					case "highlightCharacterMode":
						UiDrawUtil.DrawTrafficLight(ProgramState.highlightCharacterMode, x + 4, y + loopNumber * 2);
						Graphics2D.DrawText(ProgramState.language.GetText(ProgramState.highlightCharacterMode ? "front" : "back"), x + 6, y + loopNumber * 2);
						if(ProgramState.optionsChoice == loopNumber){
							drawExample = true;
						}
						break;
					case "fog":
						UiDrawUtil.DrawTrafficLight(ProgramState.fogOn3d, x + 4, y + loopNumber * 2);
						Graphics2D.DrawText(LanguageUtil.GetOnOffString(ProgramState.fogOn3d), x + 6, y + loopNumber * 2);
						break;
					case "renderMode":
						UiDrawUtil.DrawTrafficLight(ProgramState.renderMode3d, x + 4, y + loopNumber * 2);
						switch(ProgramState.renderMode3d){
							case 0: default: Graphics2D.DrawText(ProgramState.language.GetText("renderMode3dNormal"), x + 6, y + loopNumber * 2);break;
							case 1: Graphics2D.DrawText(ProgramState.language.GetText("renderMode3dAntiAliased"), x + 6, y + loopNumber * 2);break;
							case 2: Graphics2D.DrawText(ProgramState.language.GetText("renderMode3dChunky"), x + 6, y + loopNumber * 2);break;
						}
						// When render mode is the selected row, a strip of sample block characters
						// for that mode is drawn at screenWidth - 42 on the same row.
						if(ProgramState.optionsChoice == loopNumber){
							switch(ProgramState.renderMode3d){
								case 0: default: Graphics2D.DrawText("▄▀█ ▌▐", ProgramState.screenWidth - 42, y + loopNumber * 2);break;
								case 1: Graphics2D.DrawText("▄▀█ ▌▐ ░▒▓", ProgramState.screenWidth - 42, y + loopNumber * 2);break;
								case 2: Graphics2D.DrawText("▄▀█", ProgramState.screenWidth - 42, y + loopNumber * 2);break;
							}
						}
						break;
					case "simple3dEntities":
						UiDrawUtil.DrawTrafficLight(ProgramState.simple3dEntities, x + 4, y + loopNumber * 2);
						Graphics2D.DrawText(LanguageUtil.GetOnOffString(ProgramState.simple3dEntities), x + 6, y + loopNumber * 2);
						break;
					case "fullScreen":
						UiDrawUtil.DrawTrafficLight(ProgramState.fullScreen, x + 4, y + loopNumber * 2);
						Graphics2D.DrawText(LanguageUtil.GetOnOffString(ProgramState.fullScreen), x + 6, y + loopNumber * 2);
						break;
				}
				loopNumber++;
			}
			if(drawExample){
				// The example panel is placed at screenWidth - 42, the same column as the
				// render-mode sample, and two rows below the middle of the screen.
				DrawExampleInterface(ProgramState.screenWidth - 42, ProgramState.midScreenY + 2);
			}
			// The cursor arrow is drawn one column left of the selected label's start, found by
			// subtracting the label length from x. optionsChoice must be a valid index into
			// options.
			Graphics2D.DrawCharacter(4, '→', x - 1 - ProgramState.language.GetText(options[ProgramState.optionsChoice]).Length, y + (ProgramState.optionsChoice * 2));
			// Colour 15 draws a vertical divider at x + 2 from the first row down to the last row,
			// which is y + (count × 2) - 2.
			Graphics2D.DrawLine(15, x + 2, y, x + 2, y + (loopNumber * 2) - 2);
			// The help line goes one slot below the last option, at y + count × 2.
			Graphics2D.DrawCentreText(ProgramState.language.GetText("optionsSelect"), ProgramState.midScreenX, y + (options.Length * 2));
		}

		/// <summary>
		/// Previews both interface colours together: a 30-by-6 rounded box in the neutral colour
		/// holding sample text, and a sample button in the action colour.
		/// </summary>
		private void DrawExampleInterface(int x, int y){
			Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x, y, x + 30, y + 6);
			Graphics2D.DrawText(ProgramState.language.GetText("neutralExample"), x + 2, y);
			UiDrawUtil.DrawButton(ProgramState.language.GetText("actionExample"), ProgramState.actionInterfaceColour, x + 2, y + 2, 1, 'x');
		}

		/// <summary>
		/// Draws the title image at halfMidScreenY and centred credit lines below it. Blank rows
		/// between groups come from the skipped offsets, such as 10, 12 and 15.
		/// </summary>
		private void DrawCredits(){
			Graphics2D.DrawCentreText(ProgramState.language.GetText("credits3"), ProgramState.midScreenX, ProgramState.halfMidScreenY + 7);
			Graphics2D.DrawCentreText(ProgramState.language.GetText("credits4"), ProgramState.midScreenX, ProgramState.halfMidScreenY + 8);
			Graphics2D.DrawCentreText(ProgramState.language.GetText("credits5"), ProgramState.midScreenX, ProgramState.halfMidScreenY + 9);
			Graphics2D.DrawCentreText(ProgramState.language.GetText("credits6"), ProgramState.midScreenX, ProgramState.halfMidScreenY + 11);
			Graphics2D.DrawCentreText(ProgramState.language.GetText("credits7"), ProgramState.midScreenX, ProgramState.halfMidScreenY + 13);
			Graphics2D.DrawCentreText(ProgramState.language.GetText("credits8"), ProgramState.midScreenX, ProgramState.halfMidScreenY + 14);
			Graphics2D.DrawCentreText(ProgramState.language.GetText("credits9"), ProgramState.midScreenX, ProgramState.halfMidScreenY + 16);
			// Only one of the two line-10 texts is shown, chosen by the isUnity flag.
			if(ProgramState.isUnity){
				Graphics2D.DrawCentreText(ProgramState.language.GetText("credits10Unity"), ProgramState.midScreenX, ProgramState.halfMidScreenY + 17);
			}
			else{
				Graphics2D.DrawCentreText(ProgramState.language.GetText("credits10"), ProgramState.midScreenX, ProgramState.halfMidScreenY + 17);
			}
			Graphics2D.DrawCentreText(ProgramState.language.GetText("credits11"), ProgramState.midScreenX, ProgramState.halfMidScreenY + 19);
			Graphics2D.DrawCentreText(ProgramState.language.GetText("websiteLink"), ProgramState.midScreenX, ProgramState.halfMidScreenY + 23, 's');
			ImageDrawUtil.DrawImage(Resource.title, ProgramState.midScreenX - 32, ProgramState.halfMidScreenY);
		}

		/// <summary>
		/// Shows the highlighted cosmos and the confirm and cancel buttons. It indexes cosmosInfos
		/// with highlightedCosmos, so this mode needs a non-empty list and an index in range.
		/// </summary>
		private void DrawConfirmDelete(){
			CosmosInfo selected = GameState.cosmosInfos[GameState.highlightedCosmos];
			// The colour-4 frame around the entry is drawn only on frames where ProgramState.flash
			// is set, so it blinks. The entry itself is always drawn without the highlight.
			if(ProgramState.flash){
				Graphics2D.DrawRoundedBox(4, ProgramState.halfMidScreenX - 1, ProgramState.halfMidScreenY + 3, ProgramState.halfMidScreenX + 60 + 1, ProgramState.halfMidScreenY + 5 + 5);
			}
			UiDrawUtil.DrawCosmosInfo(selected.PrettyName, selected.Version, selected.PrettyDate, selected.Doggos, ProgramState.halfMidScreenX, ProgramState.halfMidScreenY + 4, false);
			Graphics2D.DrawCentreText(ProgramState.language.GetText("confirmDeleteCosmos", GameState.cosmosInfos[GameState.highlightedCosmos].PrettyName), ProgramState.midScreenX, ProgramState.midScreenY);
			// Confirm ends five columns left of centre, because its start is shifted left by its
			// own length. Cancel starts five columns right of centre, so the pair sits on either
			// side of the middle.
			UiDrawUtil.DrawButton(ProgramState.language.GetText("confirm"), ProgramState.actionInterfaceColour, ProgramState.midScreenX - 5 - ProgramState.language.GetText("confirm").Length, ProgramState.midScreenY + 2, 1, 's');
			UiDrawUtil.DrawButton(ProgramState.language.GetText("cancel"), ProgramState.actionInterfaceColour, ProgramState.midScreenX + 5, ProgramState.midScreenY + 2, 1, 'c');
		}

	}

}
