using System;

namespace Game
{
	/* Where the player's ship is
	 */
	class PlayerUtil
	{
		public static System GetCurrentSystem()
		{
			throw new NotImplementedException();
		}

		public static Entity GetCurrentEntity()
		{
			throw new NotImplementedException();
		}

		public static Entity GetCurrentEntity(System system)
		{
			throw new NotImplementedException();
		}
	}
}
