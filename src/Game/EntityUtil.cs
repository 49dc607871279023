using System;

namespace Game
{
	/* Operations on a body of a star system
	 */
	class EntityUtil
	{
		public static bool CanDockAt(Entity entity)
		{
			throw new NotImplementedException();
		}

		public static bool IsPiratePort(System system, Entity entity)
		{
			throw new NotImplementedException();
		}

		public static void ModifyRating(Entity entity, int index, int delta)
		{
			throw new NotImplementedException();
		}

		public static void CheckForActiveTiles(Entity entity, int systemIndex, int entityIndex)
		{
			throw new NotImplementedException();
		}

		public static void ProcessClouds(Entity entity)
		{
			throw new NotImplementedException();
		}

		public static void UpdateTransientPosition(Entity entity)
		{
			throw new NotImplementedException();
		}
	}
}
