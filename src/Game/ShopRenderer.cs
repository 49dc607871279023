/*
 * Draws the shop overlay, only while the UI is visible: the shop panel, optional tile info, the
 * menu set and transmissions. Callers may pass their own context menu, else the shop default is
 * used. The menu's length also sets where the right-hand menu is placed.
 */
namespace Game {

    internal class ShopRenderer {


        public void Draw(string title, SdarsButton[] contextMenu = null) {
            if(ProgramState.showUi) {
                // The panel is drawn 10 rows higher unless transmissions or the captain's log are
                // open.
                UiDrawUtil.DrawShop(title, ProgramState.midScreenX - 35, GameState.transmissionsOpen || GameState.captainsLogOpen ? ProgramState.midScreenY : ProgramState.midScreenY - 10);
                DrawTileInfo(20, 8);
                DrawMenus(contextMenu ?? Sdars.SHOP_CONTEXT_MENU);
                UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
            }
        }


        private void DrawTileInfo(int x, int y) {
            if(GameState.showInfoForTile > -1) {
                UiDrawUtil.DrawMultilineButton(ProgramState.language.GetTileInfo(GameState.showInfoForTile), ProgramState.neutralInterfaceColour, x, y, 2);
                Graphics2D.DrawText(ProgramState.language.GetTileName(GameState.showInfoForTile), x + 2, y);
            }
        }

        private void DrawMenus(SdarsButton[] contextMenu) {
            // The left, vertical and right menus appear only while a menu is open; the context
            // menu is always drawn.
            if(GameState.currentMenu != null) {
                SdarsDrawUtil.DrawMenu(Sdars.SHOP_LEFT_MENU, 0, ProgramState.screenHeight, false, false, false);
                SdarsDrawUtil.DrawMenu(Sdars.VERTICAL_MENU, 0, ProgramState.screenHeight - 2, false, false, false);
                // The right menu's bottom sits contextMenu.Length + 1 rows above the screen
                // bottom, stacking it over the context menu; e.g. three buttons put it 4 rows up.
                SdarsDrawUtil.DrawMenu(Sdars.SHOP_RIGHT_MENU, ProgramState.screenWidth - 1, ProgramState.screenHeight - contextMenu.Length - 1, false, true, false);
            }
            SdarsDrawUtil.DrawMenu(contextMenu, ProgramState.screenWidth - 1, ProgramState.screenHeight, false, true, false);
        }
    }
}
