/*
 * Draws the cargo hold: a framed grid of 30 inventory slots, and an overlay on top when
 * ProgramState.showUi is set. The overlay holds a label for the chosen slot, tile info, two menus,
 * a controls hint and transmissions. Slot state comes from shared GameState fields: inventory
 * (item id in column 0, count in column 1), cargoChoice (the cursor) and pickedUpCargo (the slot
 * being moved).
 */
namespace Game {
  internal class CargoBayRenderer {
    public void Draw() {
      DrawCargoBay();
      if (ProgramState.showUi) {
        DrawUi();
      }
    }

    private void DrawCargoBay() {
      Graphics2D.DrawRoundedBox(8, 12, 5, ProgramState.screenWidth - 12, ProgramState.screenHeight - 9);
      Graphics2D.DrawRoundedBox(0, 14, 6, ProgramState.screenWidth - 14, ProgramState.screenHeight - 10);
      // Slots form 5 columns by 6 rows: slot i sits at column i % 5 and row i / 5, each cell 18
      // wide and 7 tall. Slot 7, for example, is column 2, row 1, giving a box from (52, 15) to
      // (68, 21). A slot counts as filled only when its item id is nonzero and its count is
      // positive.
      for (var i=0; i<30; i++) {
        if (GameState.inventory[i, 0] != 0 && GameState.inventory[i, 1] > 0) {
          // A held item gets a box in colour 11 and its icon drawn at offset 6 instead of the
          // resting 8.
          if (GameState.pickedUpCargo == i) {
            Graphics2D.DrawRoundedBox(
              11,
              16 + i % 5 * 18,
              8 + i / 5 * 7,
              32 + i % 5 * 18,
              14 + i / 5 * 7
            );
          }
          if (GameState.cargoChoice == i) {
            // When the cursor sits on the held slot the box keeps colour 11, so the held state
            // stays visible; the icon toggles between offsets 6 and 7 with ProgramState.flash but
            // stays at 6 while held.
            Graphics2D.DrawRoundedBox(
              GameState.pickedUpCargo == i ? (short)11 : (short)8,
              16 + i % 5 * 18,
              8 + i / 5 * 7,
              32 + i % 5 * 18,
              14 + i / 5 * 7
            );
            ImageDrawUtil.DrawImage(
              Resource.items[GameState.inventory[i, 0]],
              16 + i % 5 * 18,
              (ProgramState.flash || GameState.pickedUpCargo == i ? 6 : 7) + i / 5 * 7
            );
          } else {
            ImageDrawUtil.DrawImage(
              Resource.items[GameState.inventory[i, 0]],
              16 + i % 5 * 18,
              (GameState.pickedUpCargo == i ? 6 : 8) + i / 5 * 7
            );
          }
        } else if (GameState.cargoChoice == i) {
          // A chosen empty slot shows only the cursor box, with no icon.
          Graphics2D.DrawRoundedBox(
            8,
            16 + i % 5 * 18,
            8 + i / 5 * 7,
            32 + i % 5 * 18,
            14 + i / 5 * 7
          );
        }
      }
    }

    private void DrawUi() {
      DrawCargoLabel();
      DrawCargoInfo(32, 1);
      SdarsDrawUtil.DrawMenu(Sdars.CARGO_BAY_CONTEXT_MENU, 0, ProgramState.screenHeight, false, false, false);
      SdarsDrawUtil.DrawMenu(Sdars.ROOM_GENERAL_MENU, ProgramState.screenWidth - 1, ProgramState.screenHeight, false, true, false);
      DrawControlsHelp(20, ProgramState.screenHeight - 3);
      UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
    }

    private void DrawCargoInfo(int x, int y) {
      if (GameState.showInfoForTile > -1) {
        UiDrawUtil.DrawMultilineButton(ProgramState.language.GetTileInfo(GameState.showInfoForTile), ProgramState.neutralInterfaceColour, x, y, 2);
        Graphics2D.DrawText(ProgramState.language.GetTileName(GameState.showInfoForTile), x + 2, y);
      }
    }

    private void DrawCargoLabel() {
      var label = ProgramState.language.GetText("noCargo");
      if (GameState.inventory[GameState.cargoChoice, 0] != 0 && GameState.inventory[GameState.cargoChoice, 1] > 0) {
        label = ProgramState.language.GetTileName((byte)GameState.inventory[GameState.cargoChoice, 0]) + " (x" + GameState.inventory[GameState.cargoChoice, 1] + ")";
      }
      // Centres the label over the chosen slot by shifting it left by half its length, two rows
      // above the slot's box. For slot 0 and a 10-character label that is x 11, y 2.
      UiDrawUtil.DrawButton(label, ProgramState.neutralInterfaceColour, 16 + GameState.cargoChoice % 5 * 18 - label.Length / 2, 2 + GameState.cargoChoice / 5 * 7, 3);
    }

    private void DrawControlsHelp(int x, int y) {
      UiDrawUtil.DrawButton(ProgramState.language.GetText("moveHelp"), ProgramState.actionInterfaceColour, x, y);
    }
  }
}
