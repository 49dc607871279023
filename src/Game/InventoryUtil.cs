namespace Game
{
	/* Operations on the cargo bay's 30 bays, GameState.inventory {tile, quantity}; an empty bay holds tile 0
	 */
	class InventoryUtil
	{
		// Adds to the bay that holds the tile, or else to the first empty bay; nothing when the bay is full
		public static void Give(byte tile, short quantity = 1)
		{
			int bay = GetBay(tile);
			if (bay == -1)
				bay = GetBay(0);
			if (bay == -1 || quantity <= 0 || tile == 0)
				return;
			GameState.inventory[bay, 0] = tile;
			GameState.inventory[bay, 1] += quantity;
		}

		// Takes from the bays that hold the tile; an emptied bay becomes free
		public static void Take(byte tile, short quantity = 1)
		{
			for (int bay = 0; bay < GameState.inventory.GetLength(0) && quantity > 0; bay++)
				if (GameState.inventory[bay, 0] == tile && tile != 0)
				{
					short taken = global::System.Math.Min(quantity, GameState.inventory[bay, 1]);
					GameState.inventory[bay, 1] -= taken;
					quantity -= taken;
					if (GameState.inventory[bay, 1] <= 0)
						GameState.inventory[bay, 0] = GameState.inventory[bay, 1] = 0;
				}
		}

		public static int GetAmount(byte tile)
		{
			int amount = 0;
			for (int bay = 0; bay < GameState.inventory.GetLength(0); bay++)
				if (GameState.inventory[bay, 0] == tile && tile != 0)
					amount += GameState.inventory[bay, 1];
			return amount;
		}

		public static bool Contains(byte tile)
		{
			return GetAmount(tile) > 0;
		}

		public static bool CanAdd(byte tile)
		{
			return GetBay(tile) > -1 || GetBay(0) > -1;
		}

		// The first bay holding the tile (0: the first empty bay), or -1
		public static int GetBay(short tile)
		{
			for (int bay = 0; bay < GameState.inventory.GetLength(0); bay++)
				if (GameState.inventory[bay, 0] == tile && (tile == 0 || GameState.inventory[bay, 1] > 0))
					return bay;
			return -1;
		}

		public static void Swap(int bayA, int bayB)
		{
			for (int i = 0; i < 2; i++)
			{
				short held = GameState.inventory[bayA, i];
				GameState.inventory[bayA, i] = GameState.inventory[bayB, i];
				GameState.inventory[bayB, i] = held;
			}
		}

		public static void Jettison(byte tile)
		{
			Take(tile);
		}

		// Puts one item of the bay on the tile (x, z) of the body when its air is clear
		public static void BeamDown(Beeper beeper, int bay, Entity entity, int x, int z)
		{
			if (bay < 0 || GameState.inventory[bay, 0] == 0 || GameState.inventory[bay, 1] <= 0)
			{
				beeper.BeepError();
				ProgramUtil.Warn(ProgramState.language.GetText("nothingToBeam"));
				return;
			}
			byte air = entity.GetAir(x, z);
			if (x < 0 || z < 0 || x >= entity.GetWidth() || z >= entity.GetEditableDepth() || (air != 0 && air != 15))
			{
				beeper.BeepError();
				ProgramUtil.Warn(ProgramState.language.GetText("noBeamSite"));
				return;
			}
			beeper.BeepAcknowledge();
			byte item = (byte) GameState.inventory[bay, 0];
			entity.SetAir(x, z, item);
			Take(item);
			if (ActiveTileUtil.AirTileTypeIsActive(item))
				GameState.activeTilesDirty = true;
			ProgramUtil.Message(ProgramState.language.GetText("beamedDown", ProgramState.language.GetTileName(item), 1));
		}
	}
}
