using System;
using System.Collections.Generic;

namespace Game
{
	/* A ship of the cosmos: the player's fleet and the other captains' ships
	 */
	class Ship
	{
		public string name;
		public byte faction;
		public byte species;
		public List<int[]> orders = new List<int[]>();
		public int orderIndex;
		public bool warnings;
		public bool active;
		public int transientIndex;
		public int cosmosX;
		public int cosmosZ;
		public byte currentAction;

		public bool HasOrders()
		{
			return orders.Count > 0;
		}
	}
}
