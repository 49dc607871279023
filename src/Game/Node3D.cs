namespace Game
{
	/* A point of a 3d geometry, with the values the renderer works out for it each frame
	 */
	class Node3D
	{
		public float x, y, z;
		public int tileX, tileZ;
		public double angleToNode, horizontalScale, distance;
	}
}
