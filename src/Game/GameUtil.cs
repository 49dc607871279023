using System;

namespace Game
{
	/* Moving between views (zoom, perspective, room) and other game-wide helpers
	 */
	class GameUtil
	{
		private static readonly global::System.Random random = new global::System.Random();

		public static void Transition(int zoom, byte perspective)
		{
			Transition(zoom, perspective, GameState.room);
		}

		// The doors close, the view changes behind them (GameProcessor.ProcessTransitions), and they open; at once with transitions off
		public static void Transition(int zoom, byte perspective, byte room)
		{
			// Set in either mode, so they always hold the latest target.
			GameState.seekingZoom = zoom;
			GameState.seekingPerspective = perspective;
			GameState.seekingRoom = room;
			if (ProgramState.transitionCinematicsMode == 0)
			{
				SetZoom(zoom);
				GameState.perspective = perspective;
				SetRoom(room);
				return;
			}
			// Starts the door sequence; the view itself changes in a later stage.
			ProgramState.transitionStage = 1;
		}

		// The zoom moves there by itself (OverviewProcessor) when transitions zoom, else at once
		public static void SetZoom(int zoom)
		{
			// the system view turns the ship in twelve steps, the cosmos map and the body view in four
			if ((zoom == 100) != (GameState.targetZoom == 100))
				GameState.shipDirection = (byte) (zoom == 100 ? GameState.shipDirection * 3 : (GameState.shipDirection + 1) / 3 % 4);
			GameState.targetZoom = zoom;
			GameState.panningView = false;
			// Mode 2 leaves zoom and zoomReal where they are, to follow targetZoom; other modes
			// jump.
			if (ProgramState.transitionCinematicsMode != 2)
			{
				GameState.zoomReal = GameState.zoom = zoom;
			}
		}

		public static void SetRoom(byte room)
		{
			GameState.room = room;
		}

		// The shooting star crosses the screen now and then
		public static void ProcessShootingStar()
		{
			GameState.shootingStarX++;
			if (GameState.shootingStarX > ProgramState.screenWidth)
			{
				// The star is parked 0 to 2999 pixels left of the screen, so at one step per call
				// it pauses a random while before crossing again.
				GameState.shootingStarX = -random.Next(3000);
			}
		}

		// The whole set of 16 collectibles earns a transmission
		public static void CheckCollectibles()
		{
			// A zero entry marks one not yet found.
			if (global::System.Array.IndexOf(GameState.collectibles, (byte) 0) < 0)
			{
				TransmissionUtil.Send(GameState.doggos ? Constant.DOGGO_PORTRAIT : Constant.COOKIE_CUTTER_PORTRAIT, ProgramState.language.GetText("allCollectibles"));
			}
		}

		// Each station room's stock {tile, buy price, sell price} (-1: not offered); null where the room has no shop
		public static ShopItem[] GetRoomMenu(byte room)
		{
			// Each call builds new arrays, so a caller may change them without affecting later
			// calls.
			switch (room)
			{
				case 1: // bar: nipper bars for wormholes, oracots for recruits
					return new ShopItem[] { new ShopItem(39, 150, 60), new ShopItem(18, 100, 40) };
				case 3: // parts: the materials that building and repairs use
					return new ShopItem[] {
						new ShopItem(128, 100, 40), new ShopItem(129, 150, 60), new ShopItem(130, 250, 100), new ShopItem(131, 200, 80),
						new ShopItem(132, 200, 80), new ShopItem(133, 250, 100), new ShopItem(134, 250, 100), new ShopItem(138, 200, 80),
						new ShopItem(139, 300, 120), new ShopItem(140, 300, 120), new ShopItem(141, 350, 140)
					};
				case 4: // addons: what the cargo bay can fit
					return new ShopItem[] {
						new ShopItem(145, 2000, 1000), new ShopItem(146, 5000, 2500), new ShopItem(147, 500, 250), new ShopItem(148, 500, 250),
						new ShopItem(149, 500, 250), new ShopItem(150, 3000, 1500), new ShopItem(151, 2500, 1250), new ShopItem(152, 2500, 1250),
						new ShopItem(153, 4000, 2000)
					};
				case 6: // scrapyard: buys old parts and junk, sells nothing
					return new ShopItem[] {
						new ShopItem(96, -1, 10), new ShopItem(128, -1, 30), new ShopItem(129, -1, 45), new ShopItem(130, -1, 75),
						new ShopItem(131, -1, 60), new ShopItem(138, -1, 60), new ShopItem(139, -1, 90), new ShopItem(140, -1, 90),
						new ShopItem(141, -1, 100), new ShopItem(143, -1, 100), new ShopItem(209, -1, 50)
					};
				case 8: // pirate shop: rare goods at a mark-up
					return new ShopItem[] {
						new ShopItem(144, 3000, 1500), new ShopItem(146, 7500, 2500), new ShopItem(150, 4500, 1500), new ShopItem(153, 6000, 2000)
					};
			}
			// Rooms without a case, 0, 2, 5 and 7 among them, have no shop.
			return null;
		}
	}
}
