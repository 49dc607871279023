/*
 * Draws a tutorial frame by borrowing the game's renderers. Draw saves ProgramState.showUi and
 * clears it while the scene draws, so those views leave out their own interface, then restores it
 * before the tutorial's overlays. The scene is chosen from GameState fields that
 * TutorialUtil.Update sets from the stage. Overlays go last so that they cover the scene.
 */
using System;
using System.Collections.Generic;

namespace Game
{
	/* The tutorial (mode 7): the stage's scene drawn by the game's views without their menus (surface, system, cargo bay,
	 * scrapyard), the square to go to, the build menu, the prompt typed out, and the stage's menus
	 */
	class TutorialRenderer
	{
		private const int PROMPT_WIDTH = 54;
		/// <summary>
		/// Indexed by stage, with 28 entries for stages 0 to 27; a null entry means the stage has
		/// no menu of its own in the bottom right.
		/// </summary>
		private static readonly SdarsButton[][] MENUS = {
			null, Sdars.TUTORIAL_CONTINUE_MENU, null, Sdars.TUTORIAL_MINOR_PLANET_MENU, Sdars.TUTORIAL_GO_TO_ENTITY_MENU,
			Sdars.TUTORIAL_ZOOM_IN_MENU, null, Sdars.TUTORIAL_OPEN_BUILD_MENU_MENU, null, Sdars.TUTORIAL_BUILD_MENU, Sdars.TUTORIAL_BUILD_MENU,
			Sdars.TUTORIAL_DESTROY_MENU, Sdars.TUTORIAL_DESTROY_MENU, null, Sdars.TUTORIAL_GENERAL_CARGO_BAY_MENU, Sdars.TUTORIAL_CARGO_BAY_MENU,
			Sdars.TUTORIAL_DESTROY_MENU, null, Sdars.TUTORIAL_COLLECT_ORE_MENU, Sdars.TUTORIAL_MINOR_PLANET_MENU, Sdars.TUTORIAL_GO_TO_ENTITY_MENU,
			Sdars.TUTORIAL_ZOOM_IN_MENU, Sdars.TUTORIAL_DOCK_MENU, Sdars.TUTORIAL_STATION_MENU, Sdars.TUTORIAL_SELL_MENU,
			Sdars.TUTORIAL_LEAVE_STATION_MENU, null, null
		};

		private readonly BodyRenderer body = new BodyRenderer();
		private readonly SystemRenderer systemView = new SystemRenderer();
		private readonly CargoBayRenderer cargoBay = new CargoBayRenderer();

		public void Draw()
		{
			// Clamped to 27, the last index of MENUS, so any later stage reuses the final entry:
			// stage 30 reads MENUS[27].
			byte stage = Math.Min(TutorialState.stage, (byte) 27);
			bool showUi = ProgramState.showUi;
			ProgramState.showUi = false;
			// Perspective 1 is the cargo bay when the room is 14 and the scrapyard shop otherwise;
			// TutorialUtil.Update gives room 14 only at stage 15.
			if (GameState.perspective == 1 && GameState.room == 14)
				cargoBay.Draw();
			else if (GameState.perspective == 1)
				UiDrawUtil.DrawShop(ProgramState.language.GetText("sdarsScrapShop"), ProgramState.midScreenX - 35, ProgramState.midScreenY - 10);
			else if (GameState.zoom < Constant.CLOSE_POD_ZOOM)
				systemView.Draw();
			else
			{
				body.Draw();
				DrawTarget();
			}
			ProgramState.showUi = showUi;
			if (GameState.buildMenuOpen)
				DrawBuildMenu(ProgramState.screenWidth - 30, 8);
			// The prompt box spans PROMPT_WIDTH + 4 cells, so starting half the width and two more
			// cells left of the middle centres it.
			DrawPrompt(ProgramState.midScreenX - PROMPT_WIDTH / 2 - 2, 0);
			if (MENUS[stage] != null)
				SdarsDrawUtil.DrawMenu(MENUS[stage], ProgramState.screenWidth - 1, ProgramState.screenHeight, Sdars.SMALL, Sdars.RIGHT, Sdars.BOTTOM);
			if (stage == 4 || stage == 20)
				SdarsDrawUtil.DrawMenu(Sdars.VERTICAL_MENU, 0, ProgramState.screenHeight, Sdars.SMALL, Sdars.LEFT, Sdars.BOTTOM);
			else if (stage == 2 || stage == 6 || stage >= 10 && stage <= 13 || stage == 15 || stage == 16 || stage == 22)
				SdarsDrawUtil.DrawMenu(Sdars.CARDINAL_MOVEMENT_MENU, 0, ProgramState.screenHeight, Sdars.SMALL, Sdars.LEFT, Sdars.BOTTOM);
			if (GameState.buildMenuOpen && stage != 9)
				SdarsDrawUtil.DrawMenu(Sdars.CTRL_VERTICAL_MENU, 0, ProgramState.screenHeight - 4, Sdars.SMALL, Sdars.LEFT, Sdars.BOTTOM);
			// Compares array references, so the general menu is left out only on stages whose
			// entry is one of these three menus.
			if (MENUS[stage] != Sdars.TUTORIAL_GENERAL_CARGO_BAY_MENU && MENUS[stage] != Sdars.TUTORIAL_STATION_MENU && MENUS[stage] != Sdars.TUTORIAL_LEAVE_STATION_MENU)
				SdarsDrawUtil.DrawMenu(Sdars.TUTORIAL_GENERAL_MENU, ProgramState.screenWidth - 1, 0, Sdars.SMALL, Sdars.RIGHT, Sdars.TOP);
		}

		// The square that the stage asks the ship to go to blinks in the action colour (the camera is on the ship)
		private void DrawTarget()
		{
			sbyte[] target = TutorialUtil.GetTarget();
			if (target == null || !ProgramState.flash)
				return;
			// Relative to the ship's tutorial position because the camera centres on the ship:
			// target (-12, 2) with the ship at (-10, 2) lands two cells left of centre.
			int x = ProgramState.midScreenX + target[0] - TutorialState.bodyPosX, y = ProgramState.midScreenY + target[1] - TutorialState.bodyPosZ;
			char c = Graphics2D.screen[x, y].Character;
			Graphics2D.DrawCharacter(0, ProgramState.actionInterfaceColour, c == ' ' ? '+' : c, x, y);
		}

		// The tutorial's four builds, the chosen one highlighted
		private void DrawBuildMenu(int x, int y)
		{
			Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x - 1, y - 1, x + 26, y + TutorialUtil.BUILDS.Length + 1);
			Graphics2D.DrawText(ProgramState.language.GetText("sdarsBuildMenuToggle"), x + 1, y);
			for (int i = 0; i < TutorialUtil.BUILDS.Length; i++)
			{
				if (i == TutorialState.buildMenuChoice)
					Graphics2D.DrawBox(ProgramState.actionInterfaceColour, x, y + 1 + i, x + 25, y + 1 + i);
				Graphics2D.DrawText(ProgramState.language.GetTileName(TutorialUtil.BUILDS[i]), x + 1, y + 1 + i);
			}
		}

		// The prompt wrapped to lines, shown up to the characters typed out so far
		private void DrawPrompt(int x, int y)
		{
			List<string> lines = new List<string>();
			foreach (string word in TutorialState.prompt.Split(' '))
				if (lines.Count > 0 && lines[^1].Length + 1 + word.Length <= PROMPT_WIDTH)
					lines[^1] += " " + word;
				else
					lines.Add(word);
			Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x, y, x + PROMPT_WIDTH + 3, y + lines.Count + 1);
			int shown = TutorialState.promptCharacters;
			for (int i = 0; i < lines.Count && shown > 0; i++)
			{
				Graphics2D.DrawText(lines[i].Substring(0, Math.Min(shown, lines[i].Length)), x + 2, y + 1 + i);
				// Each line costs its length plus the space dropped at the wrap: for lines "ab cd"
				// and "ef" with 7 characters typed, the first line shows whole, then 7 - 6 = 1
				// character, "e".
				shown -= lines[i].Length + 1;
			}
		}
	}
}
