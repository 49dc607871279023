using System;
using System.Threading.Tasks;

namespace Game
{
	/* Saving: the save and generation threads, never null
	 */
	static class WriteUtil
	{
		public static Task saveThread = Task.CompletedTask;
		public static Task generationThread = Task.CompletedTask;

		// A cold task writing GameState to the cosmos's save file: the caller starts it
		public static Task GetNewSaveThread()
		{
			throw new NotImplementedException();
		}
	}
}
