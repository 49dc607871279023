/*
 * Draws the engineering room's overlay, and only when ProgramState.showUi is set. The overlay
 * holds a pie that shows fuel-to-petroop conversion progress and a central panel of components,
 * addons, repair costs, the petroop gauge and upgrades. Tile info, the room menus and
 * transmissions go around them. The panel is 60 columns wide around ProgramState.midScreenX and
 * lays its rows at fixed offsets from midScreenY. Components sit at -6 to -3 and addons start at
 * -2, so the arrow row formula componentChoice - 6 serves both. The state shown is read from
 * GameState.
 */
namespace Game {
  internal class EngineeringRenderer {
    public void Draw() {
      if (ProgramState.showUi) {
        DrawUi();
      }
    }

    private void DrawUi() {
      DrawPetroopConversionPie(ProgramState.halfMidScreenX - 10, ProgramState.midScreenY + 11);
      DrawEngineeringInterface();
      DrawAddonInfo(32, 10);
      SdarsDrawUtil.DrawMenu(Sdars.ENGINEERING_CONTEXT_MENU, 0, ProgramState.screenHeight, false, false, false);
      SdarsDrawUtil.DrawMenu(Sdars.ROOM_GENERAL_MENU, ProgramState.screenWidth - 1, ProgramState.screenHeight, false, true, false);
      UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
    }

    private void DrawPetroopConversionPie(int x, int y) {
      Graphics2D.DrawRoundedBox(ProgramState.actionInterfaceColour, x - 6 - 2, y - 3 - 1, x + 6 + 3, y + 3 + 2);
      // Conversion needs 100 ticks, or 50 with the FuelInjector addon. The pie angle is ticks over
      // that threshold times 360, so 25 ticks give 180 degrees with the injector and 90 without.
      var ticks = AttributeUtil.Contains(GameState.addons, (byte) Addon.FuelInjector) ? 50 : 100;
      var angle = (int)(((float)GameState.fuelConversionTicks / ticks) * 360);
      // The grey disc is drawn first, then the progress slice in colour 1, then a ring of radius 7
      // around both.
      SpaceDrawUtil.DrawFilledCircle(8, x, y, 6);
      SpaceDrawUtil.DrawPieSlice(1, x, y, 6, 0, angle);
      SpaceDrawUtil.DrawCircle(15, x, y, 7);
    }

    private void DrawEngineeringInterface() {
      Graphics2D.DrawRoundedBox(ProgramState.actionInterfaceColour, ProgramState.midScreenX - 30, ProgramState.midScreenY - 10, ProgramState.midScreenX + 30, ProgramState.midScreenY + 19);
      Graphics2D.DrawText(ProgramState.language.GetText("engineering"), ProgramState.midScreenX - 29, ProgramState.midScreenY - 9);
      Graphics2D.DrawLine(15, ProgramState.midScreenX - 29, ProgramState.midScreenY - 8, ProgramState.midScreenX + 29, ProgramState.midScreenY - 8);
      // Brackets frame the ten rows from -6 to +3, which cover the four components and up to six
      // addon rows.
      for (short i=0; i<10; i++) {
        Graphics2D.DrawText("[", ProgramState.midScreenX - 29, ProgramState.midScreenY + i - 6);
        Graphics2D.DrawText("]", ProgramState.midScreenX + 28, ProgramState.midScreenY + i - 6);
      }
      Graphics2D.DrawText(ProgramState.language.GetText("shipComponents"), ProgramState.midScreenX - 29, ProgramState.midScreenY - 7);
      Graphics2D.DrawText(ProgramState.language.GetText("cosmosDrive"), ProgramState.midScreenX - 27, ProgramState.midScreenY - 6);
      Graphics2D.DrawText(ProgramState.language.GetText("systemDrive"), ProgramState.midScreenX - 27, ProgramState.midScreenY - 5);
      Graphics2D.DrawText(ProgramState.language.GetText("communications"), ProgramState.midScreenX - 27, ProgramState.midScreenY - 4);
      Graphics2D.DrawText(ProgramState.language.GetText("telepopper"), ProgramState.midScreenX - 27, ProgramState.midScreenY - 3);
      // A true entry in GameState.shipComponents marks that component damaged. The flashing label
      // starts at midScreenX + name length - 26, one column after the name that begins at -27.
      if (GameState.shipComponents[0] && ProgramState.flash) {
        Graphics2D.DrawColouredText(ProgramState.language.GetText("damaged"), 4, ProgramState.midScreenX + ProgramState.language.GetText("cosmosDrive").Length - 26, ProgramState.midScreenY - 6);
      }
      if (GameState.shipComponents[1] && ProgramState.flash) {
        Graphics2D.DrawColouredText(ProgramState.language.GetText("damaged"), 4, ProgramState.midScreenX + ProgramState.language.GetText("systemDrive").Length - 26, ProgramState.midScreenY - 5);
      }
      if (GameState.shipComponents[2] && ProgramState.flash) {
        Graphics2D.DrawColouredText(ProgramState.language.GetText("damaged"), 4, ProgramState.midScreenX + ProgramState.language.GetText("communications").Length - 26, ProgramState.midScreenY - 4);
      }
      if (GameState.shipComponents[3] && ProgramState.flash) {
        Graphics2D.DrawColouredText(ProgramState.language.GetText("damaged"), 4, ProgramState.midScreenX + ProgramState.language.GetText("telepopper").Length - 26, ProgramState.midScreenY - 3);
      }
      // Arrows on both sides mark row componentChoice - 6. Values 0 to 3 land on the components,
      // and addon i at row i - 2 is reached when componentChoice is i + 4.
      Graphics2D.DrawCharacter(4, '→', ProgramState.midScreenX - 30, ProgramState.midScreenY + GameState.componentChoice - 6);
      Graphics2D.DrawCharacter(4, '←', ProgramState.midScreenX + 29, ProgramState.midScreenY + GameState.componentChoice - 6);
      // Each addon keeps the row of its slot index, so an empty slot leaves a blank row. An id
      // with no case gets no name but still gets the right-aligned addon tag.
      for (short i=0; i<GameState.addons.Length; i++) {
        if (GameState.addons[i] > 0) {
          switch (GameState.addons[i]) {
            case (byte) Addon.BeamMeUpScotty:
              Graphics2D.DrawText(ProgramState.language.GetText("grabberAddon"), ProgramState.midScreenX - 27, ProgramState.midScreenY + i - 2);
              break;
            case (byte) Addon.Wormhole:
              Graphics2D.DrawText(ProgramState.language.GetText("wormholeAddon"), ProgramState.midScreenX - 27, ProgramState.midScreenY + i - 2);
              break;
            case (byte) Addon.ZoomDrive:
              Graphics2D.DrawText(ProgramState.language.GetText("zoomDriveAddon"), ProgramState.midScreenX - 27, ProgramState.midScreenY + i - 2);
              break;
            case (byte) Addon.RadiationCompensator:
              Graphics2D.DrawText(ProgramState.language.GetText("radiationCompensatorAddon"), ProgramState.midScreenX - 27, ProgramState.midScreenY + i - 2);
              break;
            case (byte) Addon.FuelInjector:
              Graphics2D.DrawText(ProgramState.language.GetText("fuelInjectorAddon"), ProgramState.midScreenX - 27, ProgramState.midScreenY + i - 2);
              break;
            case (byte) Addon.ZippEngine:
              Graphics2D.DrawText(ProgramState.language.GetText("zippEngineAddon"), ProgramState.midScreenX - 27, ProgramState.midScreenY + i - 2);
              break;
          }
          Graphics2D.DrawRightText(ProgramState.language.GetText("addon"), ProgramState.midScreenX + 26, ProgramState.midScreenY + i - 2);
        }
      }
      Graphics2D.DrawLine(15, ProgramState.midScreenX - 29, ProgramState.midScreenY + 4, ProgramState.midScreenX + 29, ProgramState.midScreenY + 4);
      // Repair costs appear only when the cursor is on a component rather than an addon and that
      // component is damaged. They are read from Constant.REPAIR_MENU at the same index.
      if (GameState.componentChoice < Constant.ENGINEERING_MENU_ADDON_OFFSET && GameState.shipComponents[GameState.componentChoice]) {
        var menu = Constant.REPAIR_MENU[GameState.componentChoice];
        Graphics2D.DrawText(ProgramState.language.GetText("repairCost"), ProgramState.midScreenX - 29, ProgramState.midScreenY + 5, 'p');
        for (int i=0; i<menu.resources.GetLength(0); i++) {
          var amount = InventoryUtil.GetAmount(menu.resources[i, 0]);
          var required =  menu.resources[i, 1];
          // Each line reads name (owned/required) and flashes in colour 4 while the owned amount
          // is short.
          Graphics2D.DrawColouredText(ProgramState.language.GetTileName(menu.resources[i, 0]) + " (" + amount + "/" + required + ")", amount < required && ProgramState.flash ? (short)4 : (short)15, ProgramState.midScreenX - 29, ProgramState.midScreenY + 6 + i);
        }
      }
      Graphics2D.DrawLine(15, ProgramState.midScreenX - 29, ProgramState.midScreenY + 8, ProgramState.midScreenX + 29, ProgramState.midScreenY + 8);
      Graphics2D.DrawText(ProgramState.language.GetText("petroop"), ProgramState.midScreenX - 29, ProgramState.midScreenY + 9);
      // The gauge box is two columns per unit of maxPetroop and fills two blocks per unit held.
      // With 3 of 10 that is 6 blocks in a box ending at midScreenX - 9, and the counter text
      // starts at midScreenX - 8.
      Graphics2D.DrawRoundedBox(0, ProgramState.midScreenX - 29, ProgramState.midScreenY + 10, ProgramState.midScreenX + ((GameState.maxPetroop * 2) - 29), ProgramState.midScreenY + 13);
      for (short i=0; i<GameState.petroop * 2; i++) {
        Graphics2D.DrawCharacter(13, 0, '█', ProgramState.midScreenX + i - 29, ProgramState.midScreenY + 11);
      }
      Graphics2D.DrawText(GameState.petroop + "/" + GameState.maxPetroop, ProgramState.midScreenX + (GameState.maxPetroop * 2) - 28, ProgramState.midScreenY + 11);
      Graphics2D.DrawLine(15, ProgramState.midScreenX - 29, ProgramState.midScreenY + 13, ProgramState.midScreenX + 29, ProgramState.midScreenY + 13);
      // The upgrade offer shows only while maxPetroop is below Constant.PETRO_MAXIMUM and action 5
      // is allowed. Its second line shows the petro consumable held against
      // Constant.CONSUME_PETROTALL.
      if (GameState.maxPetroop < Constant.PETRO_MAXIMUM && ActionUtil.CanPerform(5)) {
        Graphics2D.DrawText(ProgramState.language.GetText("upgradePetroop"), ProgramState.midScreenX - 29, ProgramState.midScreenY + 14, 'g');
        Graphics2D.DrawText("(" + ProgramState.language.GetTileName(Constant.EXT_TYPE_CONSUMABLE_PETRO) + " " + InventoryUtil.GetAmount(Constant.EXT_TYPE_CONSUMABLE_PETRO) + "/" + Constant.CONSUME_PETROTALL + ")", ProgramState.midScreenX - 28, ProgramState.midScreenY + 15);
      }
      UiDrawUtil.DrawTrafficLight(GameState.convertFuelToPetroop, ProgramState.midScreenX - 29, ProgramState.midScreenY + 16);
      // The label text is the same either way; the extra 'f' argument is passed only when the
      // toggle action can be performed.
      if (ActionUtil.CanPerform(Constant.HOST_FUEL_TO_PETROOP_TOGGLE)) {
        Graphics2D.DrawText(ProgramState.language.GetText(GameState.convertFuelToPetroop ? "convertFuelOn" : "convertFuelOff"), ProgramState.midScreenX - 27, ProgramState.midScreenY + 16, 'f');
      } else {
        Graphics2D.DrawText(ProgramState.language.GetText(GameState.convertFuelToPetroop ? "convertFuelOn" : "convertFuelOff"), ProgramState.midScreenX - 27, ProgramState.midScreenY + 16);
      }
      // Shows the amount of tile 138 held against a fixed 5.
      Graphics2D.DrawText("(" + ProgramState.language.GetTileName(138) + " " + InventoryUtil.GetAmount(138) + "/" + 5 + ")", ProgramState.midScreenX - 28, ProgramState.midScreenY + 17);
      // The countdown clock appears only while the destruction system is on and time remains.
      if (GameState.destructionSystemOn && GameState.destructionCountdown > 0) {
        UiDrawUtil.DrawCountdownClock(ProgramState.midScreenX - 6, 2);
      }
    }

    /// <summary>
    /// Shows the info box only when GameState.showInfoForTile is 0 or more. The tile name is
    /// written over the box's top edge.
    /// </summary>
    private void DrawAddonInfo(int x, int y) {
      if (GameState.showInfoForTile > -1) {
        UiDrawUtil.DrawMultilineButton(ProgramState.language.GetTileInfo(GameState.showInfoForTile), ProgramState.neutralInterfaceColour, x, y, 2);
        Graphics2D.DrawText(ProgramState.language.GetTileName(GameState.showInfoForTile), x + 2, y);
      }
    }
  }
}
