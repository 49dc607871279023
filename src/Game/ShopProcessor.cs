/*
 * Handles one frame of input while trading with a shop entity: showing item info, buying, selling,
 * moving through the item list and leaving. Buy, sell and list movement are passed to ShopUtil
 * with the entity and run only when a shop menu is loaded and no conversation is open, while the
 * leave option is checked without those conditions.
 */
using static Game.Sdars;

namespace Game {

    internal class ShopProcessor {

        Beeper beeper;
        Input input;

        public ShopProcessor(Input input, Beeper beeper) {
            this.input = input;
            this.beeper = beeper;
        }

        public void Process(Entity entity) {
            HandleShop(entity);
            HandleShopContext();
        }

        void HandleShop(Entity entity) {
            if (!ProgramState.typing && !ProgramState.keyLock && GameState.currentMenu != null && GameState.conversation == null) {
                if (input.GetAnyKey()) {
                    GameState.showInfoForTile = -1;
                }
                if (Sdars.GetAction(Sdars.SHOP_LEFT_MENU) == Sdars.SHOP_LEFT_INFO) {
                    beeper.BeepAcknowledge();
                    // The info panel shows the item at menuChoice in the loaded menu.
                    GameState.showInfoForTile = (short)GameState.currentMenu[GameState.menuChoice].ItemId;
                }
                // Buy and sell both act on the shop entity passed in to Process.
                int rightAction = Sdars.GetAction(Sdars.SHOP_RIGHT_MENU);
                if (rightAction == Sdars.SHOP_RIGHT_BUY) {
                    ShopUtil.BuyFromShop(entity, beeper);
                } else if (rightAction == Sdars.SHOP_RIGHT_SELL) {
                    ShopUtil.SellToShop(entity, beeper);
                }
                int verticalAction = Sdars.GetAction(Sdars.VERTICAL_MENU);
                if (verticalAction == Sdars.VERTICAL_MENU_UP) {
                    beeper.BeepMessage();
                    ShopUtil.MoveShopChoiceUp();
                } else if (verticalAction == Sdars.VERTICAL_MENU_DOWN) {
                    beeper.BeepMessage();
                    ShopUtil.MoveShopChoiceDown();
                }
            }
        }

        void HandleShopContext() {
            if (!ProgramState.typing && !ProgramState.keyLock) {
                if (Sdars.GetAction(Sdars.SHOP_CONTEXT_MENU) == Sdars.SHOP_CONTEXT_LEAVE) {
                    beeper.BeepAcknowledge();
                    Leave();
                }
            }
        }

        /// <summary>
        /// Unlike Leave in the other rooms, the beep is played by the caller.
        /// </summary>
        void Leave() {
            GameState.menuChoice = Constant.MENU_DEFAULT;
            GameState.room = Constant.ROOM_SHIP_DEFAULT;
        }

    }

}
