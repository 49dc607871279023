namespace Game
{
	/* A wall segment between two nodes, or a billboard on one node (nodeIndexB -1)
	 */
	class Face3D
	{
		public int nodeIndexA, nodeIndexB, textureIndex;
		public bool isTransparent;
	}
}
