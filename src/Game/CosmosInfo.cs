namespace Game
{
	/* What the cosmos list shows of one save
	 */
	class CosmosInfo
	{
		public string PrettyName { get; set; }
		public string Version { get; set; }
		public string PrettyDate { get; set; }
		public bool Doggos { get; set; }
	}
}
