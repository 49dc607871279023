namespace Game
{
	/* A thing on a tile of a 3d map, drawn as a billboard on its node
	 */
	class Entity3D
	{
		public byte type;
		public int tileX, tileZ, node;
	}
}
