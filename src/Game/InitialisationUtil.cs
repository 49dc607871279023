/*
 * Holds start-up helpers. ResetSettings writes default values into ProgramState and GameState,
 * SwitchLanguage picks a loaded language pack with a fallback and syncs the selector index, and
 * GenerateStarField fills a seeded grid of star values.
 */
using System;

namespace Game
{
	/* Utility operations for initialisation
	 */
	class InitialisationUtil
	{
		private static Random random = new Random();

		/// <summary>
		/// Only the fields listed below are reset; any other setting keeps its current value.
		/// </summary>
		public static void ResetSettings()
		{
			ProgramState.musicMode                   = 2;
			GameState.cosmosName                     = "no_name";
			GameState.unlimitedMode                  = false;
			ProgramState.forceQwerty                 = false;
			ProgramState.refreshLinuxTerminalOnDraw  = true;
			ProgramState.autosaveInterval            = 10 * 60 * 1000;
			ProgramState.windowX                     = 400;
			ProgramState.windowY                     = 40;
			ProgramState.obfuscatePlayerData         = true;
			ProgramState.transitionCinematicsMode    = 2;
			ProgramState.beeperOn                    = true;
			ProgramState.beeperVolume                = 2;
			ProgramState.musicVolume                 = 2;
			ProgramState.uiAnimation                 = true;
			ProgramState.drawBackgroundEntities      = true;
			ProgramState.neutralInterfaceColour      = 6;
			ProgramState.actionInterfaceColour       = 1;
			ProgramState.highlightCharacterMode      = false;
			ProgramState.fogOn3d                     = true;
			ProgramState.renderMode3d                = 0;
			ProgramState.simple3dEntities            = false;
		}

		// Non-specific language packs are explicitly supported to avoid lookups like en-gb not finding en
		public static void SwitchLanguage(string language)
		{
			Language outLanguage;
			if (ProgramState.languages.TryGetValue(language, out outLanguage))
			{
				ProgramState.languageName = language;
				ProgramState.language     = outLanguage;
			}
			else
			{
				// An unknown name falls back to "en-gb" with the default pack, so languageName
				// always matches the pack assigned.
				ProgramState.languageName = "en-gb";
				ProgramState.language     = ProgramState.defaultLanguage;
			}

			// If languageName is not in availableLanguages, languageSelector keeps its earlier
			// value.
			for (byte i = 0; i < ProgramState.availableLanguages.Count; i ++)
			{
				if (ProgramState.availableLanguages[i].Equals(ProgramState.languageName))
				{
					ProgramState.languageSelector = i;
					break;
				}
			}
		}

		// Generate a random star field from the given seed
		public static byte[,] GenerateStarField(int screenWidth, int screenHeight, int seed)
		{
			// Reseeds the shared generator, so the same seed and size give the same field on a
			// given runtime.
			random = new Random(seed);
			byte[,] starField = new byte[screenWidth, screenHeight];
			for (short i = 0; i < screenWidth; i ++)
			{
				for (short j = 0; j < screenHeight; j ++)
				{
					// Each cell gets 1, 2 or 3 with a chance of 1 in 50 apiece and stays 0
					// otherwise, so about 6 cells in 100 hold a star.
					switch (random.Next(50))
					{
						case 0:  starField[i, j] = 1; break;
						case 1:  starField[i, j] = 2; break;
						case 2:  starField[i, j] = 3; break;
						default: break;
					}
				}
			}
			return starField;
		}
	}
}
