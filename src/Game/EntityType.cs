namespace Game
{
	/* Kinds of entity (Entity.type) in a star system
	 */
	class EntityType
	{
		public const byte ShipType = 0, RocksType = 1, MoonType = 2, PlanetType = 3, GasGiantType = 4, OreType = 5, StationType = 7,
			GuttelusType = 8, DrengelusType = 9, HeartType = 10, HuskType = 11, CometType = 12, SporeType = 13;
	}
}
