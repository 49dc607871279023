using System;

namespace Game
{
	/* Hides texts that players should not read in the files
	 */
	class ObfuscationUtil
	{
		public static string Deobfuscate(string text)
		{
			throw new NotImplementedException();
		}
	}
}
