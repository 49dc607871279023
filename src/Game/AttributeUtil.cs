using System;

namespace Game
{
	/* Operations on fixed sets of bytes where 0 is an empty slot (addons, collectibles)
	 */
	class AttributeUtil
	{
		public static bool Contains(byte[] set, byte value)
		{
			return Array.IndexOf(set, value) > -1;
		}

		public static void Add(byte[] set, byte value)
		{
			int empty = Array.IndexOf(set, (byte) 0);
			if (!Contains(set, value) && empty > -1)
			{
				set[empty] = value;
			}
		}

		public static void Remove(byte[] set, byte value)
		{
			int index = Array.IndexOf(set, value);
			if (index > -1)
			{
				set[index] = 0;
			}
		}
	}
}
