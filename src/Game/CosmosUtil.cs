using System;

namespace Game
{
	/* Cosmos-wide logic: the once-a-second tick, bounties, wormholes, signs
	 */
	class CosmosUtil
	{
		public static void Process()
		{
			throw new NotImplementedException();
		}

		public static void ProcessBounties()
		{
			throw new NotImplementedException();
		}

		public static bool TargetNextWormhole()
		{
			throw new NotImplementedException();
		}

		public static void AddSign(string text, int systemIndex, int entityIndex, int x, int z)
		{
			throw new NotImplementedException();
		}

		public static int FindSystemIndex(int cosmosX, int cosmosZ)
		{
			throw new NotImplementedException();
		}
	}
}
