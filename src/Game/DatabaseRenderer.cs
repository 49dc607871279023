/*
 * Draws the database terminal, a 100 by 40 box near mid-screen, and its controls. Until
 * GameState.databaseIntroSequence reaches 220 the box shows a loading animation. After that it
 * shows a navigation column on the left, a divider at x + 39, and the selected page's text, image
 * or blueprint on the right, with a fade mask over the text area. The page tree comes from
 * GameState.currentDatabasePage, whose open flag, pages array and navigation index decide whether
 * the page itself or one of its children is shown. Classified keys and text pass through
 * DatabaseUtil.Censor before drawing.
 */
using System.Collections.Generic;

namespace Game {
  internal class DatabaseRenderer {
    public void Draw() {
      // Both the terminal and the controls depend on ProgramState.showUi, so nothing is drawn
      // while it is off.
      if (ProgramState.showUi) {
        DrawTerminal(
          ProgramState.midScreenX - 50,
          ProgramState.midScreenY - 20
        );
      }
      if (ProgramState.showUi) {
        DrawUi();
      }
    }

    private void DrawTerminal(int x, int y) {
      var system = PlayerUtil.GetCurrentSystem();
      var entity = PlayerUtil.GetCurrentEntity(system);
      // The pirate variant applies only at a pirate port and while GameState.player3dZ is below
      // 32; it selects the planet model and the replacement text for the root page.
      var isPirateDatabase = EntityUtil.IsPiratePort(system, entity) && GameState.player3dZ < 32;
      Graphics2D.DrawRoundedBox(7, x, y, x + 100, y + 40);
      Graphics2D.DrawRoundedBox(0, x + 2, y + 1, x + 98, y + 39);
      if (GameState.databaseIntroSequence >= 220) {
        DrawNavigation(x + 1, y + 2);
        Graphics2D.DrawVerticalLine(' ', 7, 7, x + 39, y + 1, y + 39);
        DrawCursoringHighlight(x, y);
        DrawCurrentPage(x, y, isPirateDatabase);
        DrawFade(x + 40, y + 5);
      } else {
        // One dot is added every 10 ticks, cycling through none to three; at sequence 57 this
        // gives 5 % 4 = 1 dot.
        var dotsCount = (GameState.databaseIntroSequence / 10) % 4;
        string dots;
        switch (dotsCount) {
          case 1:
            dots = ".";
            break;
          case 2:
            dots = "..";
            break;
          case 3:
            dots = "...";
            break;
          default:
            dots = "";
            break;
        }
        Graphics2D.DrawText(ProgramState.language.GetText("loading") + dots, x + 46, y + 37);
        // The three bars grow from y + 38 upward at different rates: the first by intro scale
        // times 20, the others by sequence / 6 and sequence / 10. At sequence 120 the last two are
        // 20 and 12 rows tall.
        Graphics2D.DrawVerticalLine('█', 15, 15, x + 88, y + 38 - (int)(GameState.databaseIntroScale * 20.0f), y + 38);
        Graphics2D.DrawVerticalLine('█', 15, 15, x + 92, y + 38 - GameState.databaseIntroSequence / 6, y + 38);
        Graphics2D.DrawVerticalLine('█', 15, 15, x + 96, y + 38 - GameState.databaseIntroSequence / 10, y + 38);
        // These two lines are counters that wrap every 10 steps, one for tens of ticks and one for
        // single ticks.
        Graphics2D.DrawHorizontalLine('■', 15, 15, x + 5, y + 28, x + 5 + ((GameState.databaseIntroSequence / 10) % 10));
        Graphics2D.DrawHorizontalLine('■', 15, 15, x + 5, y + 30, x + 5 + (GameState.databaseIntroSequence % 10));
      }
      // The planet is drawn only on the closed root page, both during and after the intro. Its
      // position and scale come from the intro state. The light cone angles are written into
      // shared GameState before drawing.
      if (GameState.currentDatabasePage.parent == null && !GameState.currentDatabasePage.open) {
        GameState.planet3dLightConeAngleX = 10f;
        GameState.planet3dLightConeAngleY = 10f;
        Graphics2D.Draw3dPlanet(isPirateDatabase ? GameState.pirateDatabasePlanet3dRles : GameState.databasePlanet3dRles, x + GameState.databaseIntroPositionX, y + GameState.databaseIntroPositionY, GameState.databaseIntroScale);
      }
    }

    private void DrawNavigation(int x, int y) {
      // The top button stands for the current page itself. It gets the action colour only when it
      // is the closed root and the cursor is not in the text, and otherwise colour 8. A back arrow
      // appears whenever it is not the closed root.
      var current = GameState.currentDatabasePage.parent == null && !GameState.currentDatabasePage.open;
      var currentLabel = GameState.currentDatabasePage.key;
      if (DatabaseUtil.IsClassified(currentLabel)) {
        currentLabel = DatabaseUtil.Censor(currentLabel);
      }
      DrawFakeSdarsButton(
        currentLabel,
        x, 
        y, 
        GameState.currentDatabasePage.key.Length + 6,
        current && !GameState.databaseCursoring ? ProgramState.actionInterfaceColour : (short)8,
        !current,
        current,
        GameState.currentDatabasePage.tile
      );
      if (GameState.currentDatabasePage.open && GameState.currentDatabasePage.pages != null) {
        // The child list width is the longest child key, at least 1, plus 6 for the border, arrow
        // and icon.
        var width = 1;
        foreach (var page in GameState.currentDatabasePage.pages) {
          if (page.key.Length > width) {
            width = page.key.Length;
          }
        }
        int start, end; 
        // Lists longer than 16 show a 16-row window around the selection. For 20 children and
        // navigation 3, start becomes -5 and is reset to 0 with end 16. For navigation 15, start
        // is 7 and end 23 is cut to 20, so only 13 rows show.
        if (GameState.currentDatabasePage.pages.Length > 16) {
          start = GameState.currentDatabasePage.navigation - 8;
          end = GameState.currentDatabasePage.navigation + 8;
          if (start < 0) {
            start = 0;
            end = 16;
          }
          if (end > GameState.currentDatabasePage.pages.Length) {
            end = GameState.currentDatabasePage.pages.Length;
          }
        } else {
          start = 0;
          end = GameState.currentDatabasePage.pages.Length;
        }
        var i = 0;
        for (int j=start; j<end; j++) {
          var pageLabel = GameState.currentDatabasePage.pages[j].key;
          if (DatabaseUtil.IsClassified(pageLabel)) {
            pageLabel = DatabaseUtil.Censor(pageLabel);
          }
          DrawFakeSdarsButton(
            pageLabel,
            x + 1,
            y + 3 + i * 2,
            width + 6,
            GameState.databaseCursoring ? (short)8 : GameState.currentDatabasePage.navigation == j ? ProgramState.actionInterfaceColour : ProgramState.neutralInterfaceColour,
            false,
            GameState.currentDatabasePage.pages[j].pages != null,
            GameState.currentDatabasePage.pages[j].tile
          );
          // The row index i counts from the window start, so each visible child is two rows below
          // the previous one whatever j is.
          i++;
        }
        var navigationKey = GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation].key;
        if (DatabaseUtil.IsClassified(navigationKey)) {
          navigationKey = DatabaseUtil.Censor(navigationKey);
        }
        // The selected child is drawn a second time on top of its neighbours, so its half-block
        // borders are not covered by the rows drawn after it.
        DrawFakeSdarsButton(
          navigationKey,
          x + 1,
          y + 3 + (GameState.currentDatabasePage.navigation - start) * 2,
          width + 6,
          GameState.databaseCursoring ? (short)8 : ProgramState.actionInterfaceColour,
          false,
          GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation].pages != null,
          GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation].tile
        );
      }
    }

    /// <summary>
    /// Imitates an Sdars menu button. Half-block rows above and below form the border, the label
    /// starts at x + 2, an optional tile icon sits at x + width - 3, and navigation arrows appear
    /// at the edges.
    /// </summary>
    private void DrawFakeSdarsButton(string label, int x, int y, int width, short colour, bool hasParent, bool hasChildren, byte tile) {
      for (int i=x + 1; i <= x + width; i++) {
        if (i != x + width) {
          Graphics2D.DrawCharacter(colour, '▄', i, y - 1);
          Graphics2D.DrawCharacter(colour, '▀', i, y + 1);
        }
        // Writes straight into Graphics2D.screen, so cells outside the screen are skipped to keep
        // the indices in range.
        if (i >= 0 && i < ProgramState.screenWidth && y >= 0 && y < ProgramState.screenHeight) {
          Graphics2D.screen[i, y].Character = ' ';
          Graphics2D.screen[i, y].BackColour = colour;
        }
      }
      Graphics2D.DrawText(label, x + 2, y);
      if (tile != 0) {
        // Special air tiles use their own drawer, except tiles 192 and 196, which fall through to
        // the ground or normal air paths.
        if (TileUtil.AirDrawsSpecial(tile) && tile != 192 && tile != 196) {
          TileDrawUtil.DrawSpecialAirTile(tile, x + width - 3, y, 2, 0, 16, false);
        } else if (TileUtil.IsGround(tile)) {
          TileDrawUtil.DrawNormalGroundTile(tile, x + width - 3, y, 0, 0, 0, 16, false);
        } else {
          TileDrawUtil.DrawNormalAirTile(tile, x + width - 3, y, 0, 0, false);
        }
      }
      // The arrows are hidden while the cursor is in the page text. Highlight mode uses the
      // overload without the leading colour argument.
      if (!GameState.databaseCursoring) {
        if (hasParent) {
          if (!ProgramState.highlightCharacterMode) {
            Graphics2D.DrawCharacter(15, 4, '←', x + 1, y);
          } else {
            Graphics2D.DrawCharacter(4, '←', x + 1, y);
          }
        }
        if (hasChildren) {
          if (!ProgramState.highlightCharacterMode) {
            Graphics2D.DrawCharacter(15, 4, '→', x + width - 1, y);
          } else {
            Graphics2D.DrawCharacter(4, '→', x + width - 1, y);
          }
        }
      }
    }

    /// <summary>
    /// While the cursor is in the text, a frame in the action colour outlines the content area from
    /// x + 40 to x + 97 and from y + 5 to y + 38.
    /// </summary>
    private void DrawCursoringHighlight(int x, int y) {
      if (GameState.databaseCursoring) {
        Graphics2D.DrawVerticalLine(' ', ProgramState.actionInterfaceColour, ProgramState.actionInterfaceColour, x + 40, y + 6, y + 38);
        Graphics2D.DrawVerticalLine(' ', ProgramState.actionInterfaceColour, ProgramState.actionInterfaceColour, x + 97, y + 5, y + 39);
        Graphics2D.DrawHorizontalLine(' ', ProgramState.actionInterfaceColour, ProgramState.actionInterfaceColour, x + 40, y + 5, x + 97);
        Graphics2D.DrawHorizontalLine(' ', ProgramState.actionInterfaceColour, ProgramState.actionInterfaceColour, x + 40, y + 38, x + 97);
      }
    }

    private void DrawCurrentPage(int x, int y, bool isPirateDatabase) {
      if (GameState.currentDatabasePage.open && GameState.currentDatabasePage.pages != null) {
        // Pulls navigation back to the last child so the indexing below stays in range after the
        // child list shrinks.
        if (GameState.currentDatabasePage.navigation > GameState.currentDatabasePage.pages.Length - 1) {
          GameState.currentDatabasePage.navigation = GameState.currentDatabasePage.pages.Length - 1;
        }
        var imageWidth = 0;
        if (GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation].image != null) {
          imageWidth = GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation].image.GetLength(0) + 2;
        }
        // A ground blueprint overrides any image width. The text width is 57 minus the visual's
        // width plus 2, so a 20-wide image leaves 35 columns of text and puts the image at page x
        // + 36.
        if (GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation].ground != null) {
          imageWidth = GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation].ground.GetLength(1) + 2;
        }
        DrawDatabasePage(GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation], x + 40, y + 1, 57 - imageWidth, isPirateDatabase);
      } else {
        var imageWidth = 0;
        if (GameState.currentDatabasePage.image != null) {
          imageWidth = GameState.currentDatabasePage.image.GetLength(0) + 2;
        }
        if (GameState.currentDatabasePage.ground != null) {
          imageWidth = GameState.currentDatabasePage.ground.GetLength(1) + 2;
        }
        DrawDatabasePage(GameState.currentDatabasePage, x + 40, y + 1, 57 - imageWidth, isPirateDatabase);
      }
    }

    private void DrawDatabasePage(DatabasePage page, int x, int y, int width, bool isPirateDatabase) {
      var key = page.key;
      var isClassified = DatabaseUtil.IsClassified(key);
      if (isClassified) {
        key = DatabaseUtil.Censor(key);
      }
      Graphics2D.DrawText(key, x + 1, y + 1);
      if (GameState.databaseCursoring) {
        if (!ProgramState.highlightCharacterMode) {
          Graphics2D.DrawCharacter(15, 4, '←', x, y + 1);
        } else {
          Graphics2D.DrawCharacter(4, '←', x, y + 1);
        }
      } else if (page.pages == null) {
        if (!ProgramState.highlightCharacterMode) {
          Graphics2D.DrawCharacter(15, 4, '→', x, y + 4);
        } else {
          Graphics2D.DrawCharacter(4, '→', x, y + 4);
        }
      }
      Graphics2D.DrawHorizontalLine(' ', 7, 7, x, y + 3, x + 58);
      var text = page.GetCachedText(width);
      // Line-break tags are swapped for a placeholder before censoring and restored afterwards, so
      // Censor never sees the tag text and the line breaks survive.
      if (isClassified) {
        text = text.Replace("<br/>", "☺");
        text = DatabaseUtil.Censor(text);
        text = text.Replace("☺", "<br/>");
      }
      // Matches on the possibly censored key and replaces the whole text, even classified text,
      // with the pirate version.
      if (isPirateDatabase && key.Equals("Cosmic Database")) {
        text = ProgramState.language.GetText("databasePirate");
      }
      // A positive databaseCursor means the text is scrolled down, so flashing up arrows mark that
      // more lies above.
      if (GameState.databaseCursor > 0 && ProgramState.flash) {
        if (!ProgramState.highlightCharacterMode) {
          Graphics2D.DrawCharacter(15, 4, '↑', x + 5, y + 4);
          Graphics2D.DrawCharacter(15, 4, '↑', x + 55, y + 4);
        } else {
          Graphics2D.DrawCharacter(4, '↑', x + 5, y + 4);
          Graphics2D.DrawCharacter(4, '↑', x + 55, y + 4);
        }
      }
      // Only leaf pages pass DrawPage the list of every key in Resource.flatDatabase; pages with
      // children pass null.
      List<string> pages = null;
      if (page.pages == null) {
        pages = new List<string>();
        foreach (var pageKey in Resource.flatDatabase.Keys) {
          pages.Add(pageKey);
        }
      }
      // DrawPage draws the lines from databaseCursor to databaseCursor + 32. When it returns
      // false, flashing down arrows are drawn on the bottom row at y + 37.
      if (!DatabaseUtil.DrawPage(key, text, x + 1, y + 5, GameState.databaseCursor, GameState.databaseCursor + 32, pages, GameState.databaseCursoring)) {
        if (ProgramState.flash) {
          if (!ProgramState.highlightCharacterMode) {
            Graphics2D.DrawCharacter(15, 4, '↓', x + 5, y + 37);
            Graphics2D.DrawCharacter(15, 4, '↓', x + 55, y + 37);
          } else {
            Graphics2D.DrawCharacter(4, '↓', x + 5, y + 37);
            Graphics2D.DrawCharacter(4, '↓', x + 55, y + 37);
          }
        }
      }
      // Images and blueprints of classified pages are never drawn.
      if (!isClassified && page.image != null) {
        ImageDrawUtil.DrawImage(page.image, x + width + 1, y + 5);
      }
      if (!isClassified && page.ground != null) {
        TileDrawUtil.DrawBlueprint(page.ground, page.air, x + width + 1, y + 5);
      }
    }

    /// <summary>
    /// The 58 by 34 mask matches the content area. Cells set in GameState.databaseFadeImage are
    /// covered with a raw blank in colour 15, drawn after the page so they hide its text.
    /// </summary>
    private void DrawFade(int x, int y) {
      for (int i=0; i<58; i++) {
        for (int j=0; j<34; j ++) {
          if (GameState.databaseFadeImage[i, j]) {
            Graphics2D.DrawCharacterRaw(15, ' ', x + i, y + j);
          }
        }
      }
    }

    private void DrawUi() {
      DrawControlsHelp(18, ProgramState.screenHeight - 3);
      DrawGeneralControls(ProgramState.screenWidth - 1, ProgramState.screenHeight);
    }

    private void DrawControlsHelp(int x, int y) {
      UiDrawUtil.DrawButton(ProgramState.language.GetText("horizontalSelect"), ProgramState.actionInterfaceColour, x, y);
    }

    private void DrawGeneralControls(int x, int y) {
      SdarsDrawUtil.DrawMenu(Sdars.ROOM_GENERAL_MENU, x, y, false, true, false);
    }
  }
}
