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

		// Nodes in half-tile units; writes past the capacity are dropped (overflow is checked per tile by the callers)
		public void AddNode(float x, float z, int tileX, int tileZ)
		{
			if (lastNode >= nodes.Length) return;
			nodes[lastNode++] = new Node3D { x = x, z = z, tileX = tileX, tileZ = tileZ };
		}

		public void AddFace(int node, int texture)
		{
			AddFace(node, -1, texture);
		}

		public void AddFace(int nodeA, int nodeB, int texture)
		{
			if (lastFace >= faces.Length || nodeA >= lastNode || nodeB >= lastNode) return;
			faces[lastFace++] = new Face3D { nodeIndexA = nodeA, nodeIndexB = nodeB, textureIndex = texture, isTransparent = Resource.wallTextures[texture].isTransparent };
		}

		// A side shared with a face already there (same points, other way round) is hidden: both go, the last face fills the gap
		public void AddFaceWithCull(int nodeA, int nodeB, int texture)
		{
			if (cull && nodeB < lastNode)
			{
				for (int i = 0; i < lastFace; i++)
				{
					Face3D face = faces[i];
					if (face.nodeIndexB != -1 && SamePoint(face.nodeIndexA, nodeB) && SamePoint(face.nodeIndexB, nodeA))
					{
						faces[i] = faces[--lastFace];
						faces[lastFace] = null;
						return;
					}
				}
			}
			AddFace(nodeA, nodeB, texture);
		}

		private bool SamePoint(int a, int b)
		{
			return nodes[a].x == nodes[b].x && nodes[a].z == nodes[b].z;
		}
	}
}
