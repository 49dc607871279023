namespace Game
{
	/* What the cosmos list shows of one save, and its file
	 */
	class CosmosInfo
	{
		public string PrettyName { get; set; }
		public string Version { get; set; }
		public string PrettyDate { get; set; }
		public bool Doggos { get; set; }
		public string Path { get; set; }
		public long Ticks { get; set; }
	}
}
