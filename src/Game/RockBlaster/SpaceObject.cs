namespace Game.RockBlaster
{
	/* The ship, a rock (size 1 to 3, its outline from seed) or a shot (ticks left to live), in the game's square world
	 */
	class SpaceObject
	{
		public double x, y, vx, vy, angle;
		public int size, seed, ticks;
	}
}
