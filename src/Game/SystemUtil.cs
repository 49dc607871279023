using System;

namespace Game
{
	/* Operations on a star system
	 */
	class SystemUtil
	{
		public static void Flag(System system)
		{
			throw new NotImplementedException();
		}

		public static bool HasSun(System system)
		{
			throw new NotImplementedException();
		}

		public static void SpawnHive(System system, Entity entity)
		{
			throw new NotImplementedException();
		}

		public static void AddSpores(System system)
		{
			throw new NotImplementedException();
		}

		public static int AddPlanet()
		{
			throw new NotImplementedException();
		}

		public static int AddStation()
		{
			throw new NotImplementedException();
		}
	}
}
