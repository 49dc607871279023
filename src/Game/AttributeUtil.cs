using System;

namespace Game
{
	/* Operations on fixed sets of bytes where 0 is an empty slot (addons, collectibles)
	 */
	class AttributeUtil
	{
		public static bool Contains(byte[] set, byte value)
		{
			throw new NotImplementedException();
		}

		public static void Add(byte[] set, byte value)
		{
			throw new NotImplementedException();
		}

		public static void Remove(byte[] set, byte value)
		{
			throw new NotImplementedException();
		}
	}
}
