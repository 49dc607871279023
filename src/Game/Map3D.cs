using System;

namespace Game
{
	/* A 3d geometry: nodes in half-tile units and the faces between them
	 */
	class Map3D
	{
		public Node3D[] nodes;
		public Face3D[] faces;
		public int lastNode, lastFace;
		public bool cull, transparency;

		public Map3D(int maxNodes, int maxFaces, bool cull, bool transparency)
		{
			nodes = new Node3D[maxNodes + 8];
			faces = new Face3D[maxFaces + 8];
			this.cull = cull;
			this.transparency = transparency;
		}

		public void AddNode(float x, float z, int tileX, int tileZ)
		{
			throw new NotImplementedException();
		}

		public void AddFace(int node, int texture)
		{
			throw new NotImplementedException();
		}

		public void AddFace(int nodeA, int nodeB, int texture)
		{
			throw new NotImplementedException();
		}

		public void AddFaceWithCull(int nodeA, int nodeB, int texture)
		{
			throw new NotImplementedException();
		}
	}
}
