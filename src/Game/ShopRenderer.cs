namespace Game {

    internal class ShopRenderer {


        public void Draw(string title) {
            if(ProgramState.showUi) {
                UiDrawUtil.DrawShop(title, ProgramState.midScreenX - 35, GameState.transmissionsOpen || GameState.captainsLogOpen ? ProgramState.midScreenY : ProgramState.midScreenY - 10);
                DrawTileInfo(20, 8);
            }
        }


        private void DrawTileInfo(int x, int y) {
            if(GameState.showInfoForTile > -1) {
                UiDrawUtil.DrawMultilineButton(ProgramState.language.GetTileInfo(GameState.showInfoForTile), ProgramState.neutralInterfaceColour, x, y, 2);
                Graphics2D.DrawText(ProgramState.language.GetTileName(GameState.showInfoForTile), x + 2, y);
            }
        }
    }
}
