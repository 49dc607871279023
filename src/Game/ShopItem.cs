namespace Game
{
	/* One line of a shop's stock (GameState.currentMenu): a tile and its prices, -1 meaning not offered
	 */
	class ShopItem
	{
		public short ItemId;
		public int BuyPrice;
		public int SellPrice;

		public ShopItem(short itemId, int buyPrice, int sellPrice)
		{
			ItemId = itemId;
			BuyPrice = buyPrice;
			SellPrice = sellPrice;
		}
	}
}
