using System;

namespace Game
{
	/* Trading with the shop list in GameState.currentMenu at GameState.menuChoice
	 */
	class ShopUtil
	{
		public static void BuyFromShop(Entity entity, Beeper beeper)
		{
			throw new NotImplementedException();
		}

		public static void SellToShop(Entity entity, Beeper beeper)
		{
			throw new NotImplementedException();
		}

		public static void MoveShopChoiceUp()
		{
			throw new NotImplementedException();
		}

		public static void MoveShopChoiceDown()
		{
			throw new NotImplementedException();
		}
	}
}
