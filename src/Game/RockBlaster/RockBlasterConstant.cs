namespace Game.RockBlaster
{
	/* Constants of the Rock Blaster arcade game. The world is SIZE units square and is drawn on Graphics3D's
	 * 240 × 120 pixels at half height, which keeps it square on the terminal's tall cells
	 */
	class RockBlasterConstant
	{
		public const int SIZE = 240, STEP_MILLIS = 30, ROCK_RADIUS = 8, SHIP_RADIUS = 6, MAX_SHOTS = 6, SHOT_TICKS = 40;
		public const double TURN = 22.5, THRUST = 0.8, MAX_SPEED = 5, DRAG = 0.98, SHOT_SPEED = 5;
	}
}
