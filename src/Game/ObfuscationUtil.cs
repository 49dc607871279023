using System;
using System.Text;

namespace Game
{
	/* Hides texts that players should not read in the files
	 */
	class ObfuscationUtil
	{
		public static string Deobfuscate(string text)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(text));
		}
	}
}
