namespace Game
{
	/* Where the player's ship is
	 */
	class PlayerUtil
	{
		public static System GetCurrentSystem()
		{
			return GameState.systems[GameState.inSystem];
		}

		public static Entity GetCurrentEntity()
		{
			return GetCurrentEntity(GetCurrentSystem());
		}

		// The body the ship is at or flying to; null when none
		public static Entity GetCurrentEntity(System system)
		{
			return GameState.inEntity > -1 && GameState.inEntity < system.entities.Length ? system.entities[GameState.inEntity] : null;
		}
	}
}
