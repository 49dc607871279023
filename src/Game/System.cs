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
		public bool visited, flagged;
		private int ticks;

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
			return Array.Exists(entities, entity => entity != null && entity.type == entityType);
		}

		// The star weakens a step: a star (2, 12) dims (17), a dim star goes out (1)
		public void Downgrade()
		{
			if (type == 17)
				type = 1;
			else if (SystemUtil.HasSun(this))
				type = 17;
		}

		// Every 100 ms: the bodies move a degree along their orbits, the further out the slower
		public void Tick()
		{
			ticks++;
			foreach (Entity entity in entities)
			{
				if (entity == null)
					continue;
				if (ticks % (1 + entity.distance / 40) == 0)
					entity.angle = (entity.angle + 1) % 360;
				entity.x = (int) Math.Round(entity.distance * Math.Sin(entity.angle * Math.PI / 180));
				entity.z = (int) Math.Round(entity.distance * Math.Cos(entity.angle * Math.PI / 180));
			}
		}
	}
}
