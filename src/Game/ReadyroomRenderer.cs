/*
 * Renders the ready room: a framed two-row shelf of sixteen collectible slots, and, when the UI is
 * shown, labels, tile info, menus, controls help and transmissions. Slot i is owned when
 * GameState.collectibles contains item type i + EXT_TYPE_COLLECTIBLE_DEFAULT.
 * GameState.lookingAtCollectible picks the highlighted slot. Draw paints the shelf before the UI
 * so the overlays land on top of it.
 */
namespace Game {

    internal class ReadyroomRenderer {


        public void Draw() {
            DrawReadyroom(20, 10);

            if(ProgramState.showUi) {
                DrawUi();
            }
        }


        private void DrawReadyroom(int x, int y) {
            // Set once any slot is owned. The second loop reads it only after all sixteen slots
            // are checked, so the empty-shelf look is chosen for the whole room, not per slot.
            bool wasNotEmpty = false;

            Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x - 1, y - 1, x + 81, y + 18);
            Graphics2D.DrawBox(7, x, y, x + 80, y + 17);

            // Slots 8-15 form the top row and 0-7 the bottom row, each 10 columns wide; e.g. slot
            // 10 draws at x + 20, y + 1 and slot 2 at x + 20, y + 9.
            for(byte i = 0; i < 16; i++) {
                // The selection arrow blinks with ProgramState.flash. It sits in the row just
                // above the slot's image, centred at column offset 5.
                if(GameState.lookingAtCollectible == i && ProgramState.flash && ProgramState.showUi) {
                    if(i >= 8) { Graphics2D.DrawCharacter(1, '▼', x + 5 + ((i - 8) * 10), y + 0); }
                    else { Graphics2D.DrawCharacter(1, '▼', x + 5 + (i * 10), y + 8); }
                }

                if(AttributeUtil.Contains(GameState.collectibles, (byte)(i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT))) {
                    wasNotEmpty = true;

                    if(i >= 8) { ImageDrawUtil.DrawImage(Resource.items[i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT], x + ((i - 8) * 10), y + 1); }
                    else { ImageDrawUtil.DrawImage(Resource.items[i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT], x + (i * 10), y + 9); }

                    if(GameState.lookingAtCollectible == i && ProgramState.showUi) {
                        // The selected owned slot's name is drawn just below the frame, at y + 18.
                        UiDrawUtil.DrawButton(ProgramState.language.GetTileName((byte)(i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT)), ProgramState.actionInterfaceColour, x, y + 18);
                    }
                }
            }

            // The second pass labels a selected slot that holds nothing. It shows "noCollectible"
            // if the shelf has any item, otherwise the dust or cobweb text.
            for(byte i = 0; i < 16; i++) {
                if(wasNotEmpty) {
                    if(!AttributeUtil.Contains(GameState.collectibles, (byte)(i + Constant.EXT_TYPE_COLLECTIBLE_DEFAULT))) {
                        if(GameState.lookingAtCollectible == i && ProgramState.showUi) {
                            UiDrawUtil.DrawButton(ProgramState.language.GetText("noCollectible"), ProgramState.actionInterfaceColour, x, y + 18);
                        }
                    }
                }
                else {
                    // draw cobweb
                    if(i % 6 == 2) {
                        // The i % 6 == 2 test picks slots 2, 8 and 14, so an empty shelf shows
                        // three cobwebs: one in the bottom row and two in the top row.
                        if(i >= 8) { ImageDrawUtil.DrawImage(Resource.cobweb, x + ((i - 8) * 10), y + 1); }
                        else { ImageDrawUtil.DrawImage(Resource.cobweb, x + (i * 10), y + 9); }
                    }

                    if(GameState.lookingAtCollectible == i && ProgramState.showUi) {
                        UiDrawUtil.DrawButton(ProgramState.language.GetText(i % 6 == 2 ? "cobweb" : "dust"), ProgramState.actionInterfaceColour, x, y + 18);
                    }
                }
            }
        }


        private void DrawUi() {
            DrawCollectibleInfo(20, 28);
            // The context menu is anchored at the bottom-left and the general room menu at the
            // bottom-right edge.
            SdarsDrawUtil.DrawMenu(Sdars.READYROOM_CONTEXT_MENU, 0, ProgramState.screenHeight, false, false, false);
            SdarsDrawUtil.DrawMenu(Sdars.ROOM_GENERAL_MENU, ProgramState.screenWidth - 1, ProgramState.screenHeight, false, true, false);

            DrawControlsHelp(18, ProgramState.screenHeight - 3);
            UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
        }

        private void DrawCollectibleInfo(int x, int y) {
            if(GameState.showInfoForTile > -1) {
                // A negative showInfoForTile means no panel. The tile name is written over the
                // panel's top edge at x + 2.
                UiDrawUtil.DrawMultilineButton(ProgramState.language.GetTileInfo(GameState.showInfoForTile), ProgramState.neutralInterfaceColour, x, y, 2);
                Graphics2D.DrawText(ProgramState.language.GetTileName(GameState.showInfoForTile), x + 2, y);
            }
        }

        private void DrawControlsHelp(int x, int y) {
            UiDrawUtil.DrawButton(ProgramState.language.GetText("moveHelp"), ProgramState.actionInterfaceColour, x, y);
        }

    }
}
