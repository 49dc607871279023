using System;

namespace Game
{
	/* Cosmos-wide logic: the once-a-second tick, bounties, wormholes, signs
	 */
	class CosmosUtil
	{
		private static readonly Random random = new Random();

		// Once a second: the cosmos's clock, and the galaxy turns a degree
		public static void Process()
		{
			GameState.cosmosClock++;
			// Keeps the angle in 0..359 when it starts there: 0 becomes -1, then 359.
			GameState.galaxyAngle--;
			if (GameState.galaxyAngle < 0)
				GameState.galaxyAngle += 360;
		}

		// Keeps a few pirates wanted: drops ships that are gone or no longer pirates, adds one when fewer than three
		public static void ProcessBounties()
		{
			// Runs before the count check so a stale entry frees its place. The i >= shipCount
			// test comes first so ships[i] is never read past the live ships.
			GameState.bounties.RemoveAll(i => i >= GameState.shipCount || GameState.ships[i] == null || GameState.ships[i].faction != FactionType.Pirate);
			if (GameState.bounties.Count >= 3 || GameState.shipCount == 0)
				return;
			// One random pick per call, so a call may add nothing. The Contains check keeps an
			// index from being listed twice.
			int index = random.Next(GameState.shipCount);
			Ship ship = GameState.ships[index];
			if (ship != null && ship.faction == FactionType.Pirate && !GameState.bounties.Contains(index))
				GameState.bounties.Add(index);
		}

		// The next wormhole system after the current one, in index order; false when there is none
		public static bool TargetNextWormhole()
		{
			// i runs 1..systemCount, so the current system is tried last. With inSystem 5 of 8 the
			// order is 6, 7, 0 .. 5. No systems means no loop and false.
			for (int i = 1; i <= GameState.systemCount; i++)
			{
				int index = (GameState.inSystem + i) % GameState.systemCount;
				if (GameState.systems[index] != null && GameState.systems[index].type == 3)
				{
					GameState.wormholeTargetSystem = index;
					return true;
				}
			}
			return false;
		}

		// To the next wormhole system, with the wormhole generator and a Nipper bar (from the cosmos map or the system view)
		public static void UseWormhole(Beeper beeper)
		{
			if (!InventoryUtil.Contains(39) && !GameState.unlimitedMode)
			{
				ProgramUtil.Warn(ProgramState.language.GetText("wormholedNoNipperBar"));

				return;
			}

			int beforeSequenceSystem = GameState.inSystem;

			bool valid = CosmosUtil.TargetNextWormhole();

			// A false result leaves wormholeTargetSystem as it was, so valid must be checked too.
			// A target equal to the current system means it is the only wormhole system.
			if (GameState.wormholeTargetSystem == beforeSequenceSystem || !valid)
			{
				beeper.BeepError();
				ProgramUtil.Warn(ProgramState.language.GetText("wormholedFail"));

				GameState.wormholeTargetSystem = -1;

				return;
			}

			beeper.BeepAcknowledge();

			GameState.wormholedFromSystem = GameState.inSystem;
			GameState.wormholeRipTicks = 20;

			// Taken before inSystem changes, since both sides use the old index. Old x 10, new x
			// 40 gives -30.
			GameState.viewPanOffsetX = GameState.systems[GameState.inSystem].x - GameState.systems[GameState.wormholeTargetSystem].x;
			GameState.viewPanOffsetZ = GameState.systems[GameState.inSystem].z - GameState.systems[GameState.wormholeTargetSystem].z;

			GameState.inSystem = GameState.wormholeTargetSystem;

			System system = PlayerUtil.GetCurrentSystem();

			// Item 39 is taken only once the jump has succeeded.
			InventoryUtil.Take(39);
			
			ProgramUtil.Message(ProgramState.language.GetText("wormholed", system.name));

			GameState.centreScale = 1;
			GameState.targetEntity = -1;
			GameState.inEntity = -1;
			GameState.wormholeTargetSystem = -1;
			GameState.cosmosPosX = system.x;
			GameState.cosmosPosZ = system.z;

			// The reward is paid once: hasWormholed is set only after this check.
			if (!GameState.hasWormholed)
			{
				TransmissionUtil.Send(GameState.doggos ? Constant.DOGGO_PORTRAIT : Constant.COOKIE_CUTTER_PORTRAIT, ProgramState.language.GetText("firstWormhole", (short)10000));
				GameState.chits += 10000;
			}

			GameState.hasWormholed = true;
		}

		public static void AddSign(string text, int systemIndex, int entityIndex, int x, int z)
		{
			// Fixed capacity. When full, the sign is dropped with a warning.
			if (GameState.signCount >= GameState.signs.Length)
			{
				ProgramUtil.Warn(ProgramState.language.GetText("tooManySigns"));
				return;
			}
			GameState.signs[GameState.signCount++] = new Sign(text, systemIndex, entityIndex, x, z);
		}

		/// <summary>
		/// Exact coordinate match, first hit wins; -1 when none.
		/// </summary>
		public static int FindSystemIndex(int cosmosX, int cosmosZ)
		{
			for (int i = 0; i < GameState.systemCount; i++)
				if (GameState.systems[i] != null && GameState.systems[i].x == cosmosX && GameState.systems[i].z == cosmosZ)
					return i;
			return -1;
		}
	}
}
