/*
 * Buying and selling both act on the stock line at the cursor. A failed check beeps and warns
 * through Refuse, and a passing one moves one tile and its price between the chits and the
 * inventory. The cursor moves wrap round the list.
 */
namespace Game
{
	/* Trading with the shop list in GameState.currentMenu at GameState.menuChoice
	 */
	class ShopUtil
	{
		public static void BuyFromShop(Entity entity, Beeper beeper)
		{
			ShopItem item = GameState.currentMenu[GameState.menuChoice];
			byte tile = (byte) item.ItemId;

			// The checks run in order, so a line that is not for sale is refused before funds or
			// cargo room are looked at. Unlimited mode skips both the funds check and the charge.
			if (item.BuyPrice < 0)
			{
				Refuse(beeper, "notForSale");
			}
			else if (GameState.chits < item.BuyPrice && !GameState.unlimitedMode)
			{
				Refuse(beeper, "noFunds");
			}
			else if (!InventoryUtil.CanAdd(tile))
			{
				Refuse(beeper, "cargoFull");
			}
			else
			{
				beeper.BeepAcknowledge();
				if (!GameState.unlimitedMode)
				{
					GameState.chits -= item.BuyPrice;
				}
				InventoryUtil.Give(tile);
				GameState.boughtFlag = true;
				ProgramUtil.Message(ProgramState.language.GetText("bought", ProgramState.language.GetTileName(tile), item.BuyPrice));
			}
		}

		public static void SellToShop(Entity entity, Beeper beeper)
		{
			ShopItem item = GameState.currentMenu[GameState.menuChoice];
			byte tile = (byte) item.ItemId;

			if (item.SellPrice < 0)
			{
				Refuse(beeper, "notBought");
			}
			else if (!InventoryUtil.Contains(tile))
			{
				Refuse(beeper, "nothingToSell");
			}
			else
			{
				beeper.BeepAcknowledge();
				InventoryUtil.Take(tile);
				GameState.chits += item.SellPrice;
				ProgramUtil.Message(ProgramState.language.GetText("sold", ProgramState.language.GetTileName(tile), item.SellPrice));
			}
		}

		public static void MoveShopChoiceUp()
		{
			// Moving up from the first line goes to the last, so choice 0 of a 5-line list becomes
			// 4.
			GameState.menuChoice = GameState.menuChoice > 0 ? GameState.menuChoice - 1 : GameState.currentMenu.Length - 1;
		}

		public static void MoveShopChoiceDown()
		{
			GameState.menuChoice = GameState.menuChoice < GameState.currentMenu.Length - 1 ? GameState.menuChoice + 1 : 0;
		}

		private static void Refuse(Beeper beeper, string reason)
		{
			beeper.BeepError();
			ProgramUtil.Warn(ProgramState.language.GetText(reason));
		}
	}
}
