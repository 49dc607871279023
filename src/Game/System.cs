using System;

namespace Game
{
	/* A star system of the cosmos map, with its bodies; n/s/e/w are the neighbouring systems (-1 none)
	 */
	class System
	{
		public string name;
		public byte type, spaceColour;
		public int x, z;
		public int n = -1, s = -1, e = -1, w = -1;
		public Entity[] entities = new Entity[0];
		public bool visited;

		public System(string name, byte type, byte spaceColour, int x, int z)
		{
			this.name = name;
			this.type = type;
			this.spaceColour = spaceColour;
			this.x = x;
			this.z = z;
		}

		public bool Contains(byte entityType)
		{
			throw new NotImplementedException();
		}

		public void Downgrade()
		{
			throw new NotImplementedException();
		}

		public void Tick()
		{
			throw new NotImplementedException();
		}
	}
}
