/*
 * Named integer stages of the story, numbered 0 to 13 in play order, along with the chit reward
 * paid for ending the Grog. Since the values rise one by one in declared order, comparing two
 * stages numerically matches their order. Inserting a new stage means renumbering the stages after
 * it.
 */
namespace Game {
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.SceneManagement;
	using UnityEngine.EventSystems;
	using UnityEngine.Audio;

	using static StarMap;
	using static Planets;
	using static TextControl;
	using static Bridge;
	using static Generation;
	using static AudioControl;
	using static AreaDesign;

	class StoryConstant {
		public const int LOOKING_FOR_STATION = 0;
		public const int HAVE_FOUND_STATION = 1;
		public const int HAVE_BOUGHT_STUFF = 2;
		public const int MINE_ON_MINERAL = 3;
		public const int MINE_POWERED = 4;
		public const int REFINERY_BUILT = 5;
		public const int INTRO_COMPLETE = 6;
		public const int LOOKING_FOR_PIRATE_STATION = 7;
		public const int LOOKING_FOR_GROG = 8;
		public const int DISCOVERED_GROG_ENERGY_FUNNELS = 9;
		public const int DEALING_WITH_GROG = 10;
		public const int GROG_A_DESTROYED = 11;
		public const int GROG_B_DESTROYED = 12;
		public const int REWARD_RECEIVED = 13;

		// Chits for ending the Grog
		public const int REWARD = 50000;
	}
}
