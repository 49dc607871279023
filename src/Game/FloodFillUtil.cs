using System;

namespace Game
{
	/* Flood fills over the yards of a body's surface
	 */
	class FloodFillUtil
	{
		public static void Reset()
		{
			throw new NotImplementedException();
		}

		public static void FindLocationToPlace(Entity entity, int x, int z, byte yardGround)
		{
			throw new NotImplementedException();
		}

		public static void SearchYardForResource(Entity entity, int x, int z, byte tile, byte replaceWith)
		{
			throw new NotImplementedException();
		}
	}
}
