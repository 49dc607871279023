namespace Game
{
	/* Crew species (GameState.crew column 0, Ship.species)
	 */
	class CrewSpecies
	{
		public const byte Iskelbian = 1, Doggo = 7;
	}
}
