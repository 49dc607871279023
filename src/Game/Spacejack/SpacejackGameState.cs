using System.Collections.Generic;

namespace Game.Spacejack
{
	/* State of the Spacejack card game (room 9). A card is 0 to 51: rank card % 13 (0 ace … 12 king), suit card / 13
	 */
	class SpacejackGameState
	{
		public static List<int> deck, playerHand, barHand;
		// 0 waiting for the deal, 1 the player's turn, 2 the hand is over
		public static byte state;
		// The text key of the hand's result
		public static string result;
	}
}
