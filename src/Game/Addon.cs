namespace Game
{
	/* Ship addons (GameState.addons); the addon's cargo tile is 144 + its value
	 */
	enum Addon : byte
	{
		BeamMeUpScotty = 1, Wormhole = 2, ZoomDrive = 6, RadiationCompensator = 7, FuelInjector = 8, ZippEngine = 9
	}
}
