/*
 * Holds the program's state as static fields that the whole program reads and writes. The render
 * thread started by Program reads them while the processor thread changes them, and nothing here
 * locks them.
 */
using System.Collections.Generic;

namespace Game
{
	/* State of the program: mode, settings, texts, user interface and screen geometry
	 */
	class ProgramState
	{
		// 0 quit, 1 saving, 2 splash, 3 intro, 4 menu, 5 game, 6 cutscene, 7 tutorial
		public static byte mode, transitionToMode;
		public static bool isWindows, isUnity;

		// Screen geometry (character cells)
		public static int screenWidth = 120, screenHeight = 60, doubleScreenX = 240;
		/// <summary>
		/// Derived sizes: midScreen is half the screen (60 of 120, 30 of 60), halfMidScreen is half
		/// of that, and doubleScreenX is twice the width. Program.Initialise sets the same values
		/// again, so both places must change together.
		/// </summary>
		public static short midScreenX = 60, midScreenY = 30, halfMidScreenX = 30, halfMidScreenY = 15;

		// Menu and splash
		public static byte menuMode, optionsChoice;
		public static float menuButtonPosition, menuTitlePosition, menuZoom;
		public static bool loading;
		public static short savingTick;
		/// <summary>
		/// Initialise starts the splash at position1, the width plus halfMidScreenX (150), with
		/// position2 at midScreenX (60).
		/// </summary>
		public static int creditsSplashPosition, creditsSplashPosition1, creditsSplashPosition2;

		// Timers and animation
		public static bool flash;
		public static short marqueeIndex, generalAngle;
		public static byte transitionStage;
		public static int transitionDoor;
		public static int recursion;

		// Messages and input
		public static string message, warning;
		/// <summary>
		/// messageTick is set to ProgramUtil.MESSAGE_TICKS by both Message and Warn.
		/// </summary>
		public static byte messageTick, lastMessageResource;
		public static short messageQuantity;
		public static bool keyLock, typing;
		public static string typedString = "";
		public static bool showUi = true, showDebug;

		// Settings
		public static sbyte musicTrack = -1;
		public static byte musicMode, lastMusicMode, musicVolume, beeperVolume;
		public static bool beeperOn, forceQwerty, refreshLinuxTerminalOnDraw, obfuscatePlayerData, uiAnimation, drawBackgroundEntities;
		public static bool highlightCharacterMode, fogOn3d, simple3dEntities, fullScreen;
		public static byte transitionCinematicsMode, renderMode3d;
		public static short neutralInterfaceColour, actionInterfaceColour, wipeColour;
		public static int autosaveInterval, windowX, windowY;
		/// <summary>
		/// Milliseconds from ProgramUtil.GetMillis, stamped by ResetAutosave.
		/// </summary>
		public static long lastAutosaveUpdate;

		// Texts
		public static Language language, defaultLanguage;
		public static Dictionary<string, Language> languages = new Dictionary<string, Language>();
		public static List<string> availableLanguages = new List<string>();
		public static string languageName;
		public static byte languageSelector;
	}
}
