namespace Game
{
	/* Factions of ships (Ship.faction)
	 */
	class FactionType
	{
		public const byte Unsociable = 0, Avoidant = 1, Neutral = 2, Bounty = 3, Mine = 4, Pirate = 5;
	}
}
