using System;

namespace Game
{
	/* Angles and directions
	 */
	class MathsUtil
	{
		// An angle in degrees, brought into 0 to 360
		public static double WrapValue(double angle)
		{
			angle %= 360;
			return angle < 0 ? angle + 360 : angle;
		}

		// One of the 8 directions of the interior, 0 to 7
		public static byte WrapDirection(int direction)
		{
			return (byte) (direction & 7);
		}

		public static bool IsSimilar(double a, double b)
		{
			return Math.Abs(a - b) < 0.001;
		}
	}
}
