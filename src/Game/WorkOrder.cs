namespace Game
{
	/* A job offered in the bar (Constant.WORK_TYPES): bring Quantity of tile Resource for Reward chits;
	 * Faction is the rating index raised on hand-in (0 science, 1 tourism, 2 production)
	 */
	class WorkOrder
	{
		public byte Species;
		public string Speech;
		public byte Resource;
		public short Quantity;
		public int Reward;
		public byte Faction;

		public WorkOrder(byte species, string speech, byte resource, short quantity, int reward, byte faction)
		{
			Species = species;
			Speech = speech;
			Resource = resource;
			Quantity = quantity;
			Reward = reward;
			Faction = faction;
		}
	}
}
