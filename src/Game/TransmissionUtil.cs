using System;

namespace Game
{
	/* The ship's log of transmissions
	 */
	class TransmissionUtil
	{
		public static Transmission GetCurrent()
		{
			throw new NotImplementedException();
		}

		public static void Send(byte frame, string text)
		{
			throw new NotImplementedException();
		}

		public static void Send(byte frame, int systemIndex, string text)
		{
			throw new NotImplementedException();
		}

		public static void Send(byte frame, int systemIndex, int entityIndex, string text)
		{
			throw new NotImplementedException();
		}
	}
}
