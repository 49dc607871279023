/*
 * Builds each terminal frame: Draw clears Graphics2D, draws the view for ProgramState.mode, then
 * overlays the message box and the typing prompt before flushing. In game modes, DrawGame picks a
 * view from GameState: perspective 1 selects a room view by room number, while perspective 0
 * selects cosmos, system or body by zoom. Each view object is created once with the renderer and
 * reused every frame.
 */
using System;

namespace Game
{
	/* The top-level renderer: draws the current mode into Graphics2D and flushes it to the terminal
	 */
	class Renderer
	{
		/// <summary>
		/// These views are built once and kept, so any state a view holds lasts across frames.
		/// </summary>
		private readonly SplashRenderer      splash      = new SplashRenderer();
		private readonly IntroRenderer       intro       = new IntroRenderer();
		private readonly MenuRenderer        menu        = new MenuRenderer();
		private readonly CutsceneRenderer    cutscene    = new CutsceneRenderer();
		private readonly CargoBayRenderer    cargoBay    = new CargoBayRenderer();
		private readonly DatabaseRenderer    database    = new DatabaseRenderer();
		private readonly EngineeringRenderer engineering = new EngineeringRenderer();
		private readonly QuartersRenderer    quarters    = new QuartersRenderer();
		private readonly ReadyroomRenderer   readyroom   = new ReadyroomRenderer();
		private readonly ShopRenderer        shop        = new ShopRenderer();
		private readonly InteriorRenderer    interior    = new InteriorRenderer();
		private readonly BodyRenderer        body        = new BodyRenderer();
		private readonly CosmosRenderer      cosmosView  = new CosmosRenderer();
		private readonly SystemRenderer      systemView  = new SystemRenderer();
		private readonly HudRenderer         hud         = new HudRenderer();
		private readonly BarRenderer         bar         = new BarRenderer();
		private readonly BankRenderer        bank        = new BankRenderer();
		private readonly AdministrationRenderer administration = new AdministrationRenderer();
		private readonly BridgeRenderer      bridge      = new BridgeRenderer();
		private readonly TutorialRenderer    tutorial    = new TutorialRenderer();

		private readonly MazeBase.MazeBaseRenderer mazeBase = new MazeBase.MazeBaseRenderer();
		private readonly RockBlaster.RockBlasterRenderer rockBlaster = new RockBlaster.RockBlasterRenderer();
		private readonly Spacejack.SpacejackRenderer spacejack = new Spacejack.SpacejackRenderer();

		public void Draw()
		{
			Graphics2D.Clear();
			// A mode that is not listed draws nothing of its own, but the overlays below still
			// show.
			switch (ProgramState.mode)
			{
				case 1:
					// While saving, the menu is drawn if the game is going to the menu (mode 4),
					// otherwise the game, and then the "saving" label.
					if (ProgramState.transitionToMode == 4)
						menu.Draw();
					else
						DrawGame();
					UiDrawUtil.DrawButton(ProgramState.language.GetText("saving"), ProgramState.actionInterfaceColour, 1, 1, 4);
					break;
				case 2: splash.Draw(); break;
				case 3: intro.Draw(); break;
				case 4: menu.Draw(); break;
				// Only mode 5 adds the HUD and the debug line on top of the game.
				case 5: DrawGame(); hud.Draw(); DrawDebug(); break;
				case 6: cutscene.Draw(); break;
				case 7: tutorial.Draw(); break;
			}
			// The overlays are drawn after the mode's view so they sit on top, and Flush comes
			// last so the frame is complete.
			DrawMessage();
			DrawTypingPrompt();
			Graphics2D.Flush();
		}

		private void DrawGame()
		{
			if (GameState.perspective == 1)
			{
				// Rooms 3, 4, 6 and 8 share one shop view with different titles; an unlisted room
				// falls through to body.Draw, because perspective 1 fails the check below.
				switch (GameState.room)
				{
					case 0:  database.Draw(); return;
					case 1:  bar.Draw(); return;
					case 3:  shop.Draw(ProgramState.language.GetText("sdarsPartsShop")); return;
					case 4:  shop.Draw(ProgramState.language.GetText("sdarsAddonsShop")); return;
					case 6:  shop.Draw(ProgramState.language.GetText("sdarsScrapShop")); return;
					case 7:  rockBlaster.Draw(); return;
					case 9:  spacejack.Draw(); return;
					case 11: mazeBase.Draw(); return;
					case 8:  shop.Draw(ProgramState.language.GetText("pirateShop")); return;
					case 10: bank.Draw(); return;
					case 12: administration.Draw(); return;
					case 13: bridge.Draw(); return;
					case 14: cargoBay.Draw(); return;
					case 15: engineering.Draw(); return;
					case 16: quarters.Draw(); return;
					case 17: readyroom.Draw(); return;
					case 2:
					case 5:  interior.Draw(); return;
				}
			}
			// With perspective 0, a zoom under 100 (for example 1) gives the cosmos, a zoom from
			// 100 up to CLOSE_POD_ZOOM gives the system, and any higher zoom gives the body.
			if (GameState.perspective == 0 && GameState.zoom < Constant.CLOSE_POD_ZOOM)
			{
				if (GameState.zoom < 100)
					cosmosView.Draw();
				else
					systemView.Draw();
				return;
			}
			body.Draw();
		}

		// F1: one line of the state the game runs on, at the screen's bottom edge
		private void DrawDebug()
		{
			if (!ProgramState.showDebug)
				return;
			// Zoom 1 shows the cosmos position, zoom 100 the system position, and any other zoom
			// the body position.
			int x = GameState.zoom == 1 ? GameState.cosmosPosX : GameState.zoom == 100 ? GameState.systemPosX : GameState.bodyPosX;
			int z = GameState.zoom == 1 ? GameState.cosmosPosZ : GameState.zoom == 100 ? GameState.systemPosZ : GameState.bodyPosZ;
			Graphics2D.DrawCentreText("mode " + ProgramState.mode + (GameState.perspective == 0 ? " zoom " + GameState.zoom : " room " + GameState.room)
				+ " system " + GameState.inSystem + " body " + GameState.inEntity + " ship " + x + "," + z, ProgramState.midScreenX, ProgramState.screenHeight - 1);
		}

		// The message or warning line while messageTick > 0; lines split on <br/>
		private void DrawMessage()
		{
			// Both values are copied once so the null checks and the drawing use the same strings,
			// even if the processor thread changes the fields.
			string warning = ProgramState.warning, message = ProgramState.message;
			// A warning takes the place of a message and gets colour 4 instead of the neutral
			// colour.
			string text = warning ?? message;
			if (text == null || ProgramState.messageTick == 0)
				return;
			string[] lines = text.Split("<br/>");
			int width = 0;
			foreach (string line in lines)
				width = Math.Max(width, line.Length);
			short colour = warning != null ? (short) 4 : ProgramState.neutralInterfaceColour;
			// With a widest line of 11 and midScreenX 60, the box runs from column 53 to 67, and
			// from row 3 down one row per line.
			Graphics2D.DrawBox(colour, ProgramState.midScreenX - width / 2 - 2, 3, ProgramState.midScreenX + (width + 1) / 2 + 1, 3 + lines.Length - 1);
			for (int i = 0; i < lines.Length; i++)
				Graphics2D.DrawCentreText(lines[i], ProgramState.midScreenX, 3 + i);
		}

		private void DrawTypingPrompt()
		{
			string typed = ProgramState.typedString;
			if (!ProgramState.typing || typed == null)
				return;
			// The cursor alternates between "_" and a space, so the text length stays the same
			// while it blinks.
			string text = "> " + typed + (ProgramState.flash ? "_" : " ");
			// A one-row box 69 cells wide on the middle row, with the text starting one cell
			// inside it.
			Graphics2D.DrawBox(ProgramState.actionInterfaceColour, ProgramState.midScreenX - 34, ProgramState.midScreenY, ProgramState.midScreenX + 34, ProgramState.midScreenY);
			Graphics2D.DrawText(text, ProgramState.midScreenX - 33, ProgramState.midScreenY);
		}
	}
}
