using System;

namespace Game
{
	/* The story: moves GameState.storyPoint on through the stages of StoryConstant that no other processor moves,
	 * each with a transmission ("story" + stage) that tells the player what to do next
	 */
	class StoryProcessor
	{
		public void Process()
		{
			System system = PlayerUtil.GetCurrentSystem();
			Entity entity = PlayerUtil.GetCurrentEntity(system);
			// Only the current stage is checked, so at most one stage is passed per call.
			switch (GameState.storyPoint)
			{
				case StoryConstant.LOOKING_FOR_STATION:
					if (GameState.perspective == 1 && EntityUtil.CanDockAt(entity))
						Advance(StoryConstant.HAVE_FOUND_STATION);
					break;
				case StoryConstant.HAVE_FOUND_STATION:
					if (GameState.boughtFlag)
						Advance(StoryConstant.HAVE_BOUGHT_STUFF);
					break;
				case StoryConstant.HAVE_BOUGHT_STUFF:
					if (MineOnMineral())
						Advance(StoryConstant.MINE_ON_MINERAL);
					break;
				case StoryConstant.MINE_ON_MINERAL:
					if (GameState.suppliedMineFlag)
						Advance(StoryConstant.MINE_POWERED);
					break;
				case StoryConstant.MINE_POWERED:
					if (GameState.suppliedRefineryFlag)
						Advance(StoryConstant.REFINERY_BUILT);
					break;
				case StoryConstant.REFINERY_BUILT:
					// A null current transmission does not match, so the stage waits for one that
					// has been seen with the list closed.
					if (TransmissionUtil.GetCurrent() is { seen: true } && !GameState.transmissionsOpen)
						Advance(StoryConstant.INTRO_COMPLETE);
					break;
				case StoryConstant.LOOKING_FOR_GROG:
					if (GameState.zoom == Constant.CLOSE_POD_ZOOM && GameState.inSystem == GameState.grogSystem && IsGrog(entity))
						Advance(StoryConstant.DISCOVERED_GROG_ENERGY_FUNNELS);
					break;
				// Either destroyed stage pays once no Grog is left. Moving to REWARD_RECEIVED
				// stops the reward being paid again.
				case StoryConstant.GROG_A_DESTROYED:
				case StoryConstant.GROG_B_DESTROYED:
					if (!Array.Exists(GameState.systems[GameState.grogSystem].entities, IsGrog))
					{
						GameState.chits += StoryConstant.REWARD;
						Advance(StoryConstant.REWARD_RECEIVED);
					}
					break;
			}
		}

		private static void Advance(int stage)
		{
			GameState.storyPoint = stage;
			Send(stage);
		}

		// The stage's transmission; a new game starts with the first one (CosmosGenerator)
		public static void Send(int stage)
		{
			// REWARD is passed to every story text, whether or not it uses it.
			TransmissionUtil.Send(GameState.doggos ? Constant.DOGGO_PORTRAIT : Constant.COOKIE_CUTTER_PORTRAIT, ProgramState.language.GetText("story" + stage, StoryConstant.REWARD));
		}

		private static bool IsGrog(Entity entity)
		{
			return entity != null && (entity.name == "Grog α" || entity.name == "Grog ß");
		}

		// A mine stands on minable ground somewhere in the cosmos (it is an active tile)
		private static bool MineOnMineral()
		{
			// Null activeTiles gives false. Tiles without a system, or whose entity index is past
			// the end, are skipped.
			for (int i = 0; GameState.activeTiles != null && i < GameState.lastActiveTile; i++)
			{
				ActiveTile tile = GameState.activeTiles[i];
				Entity[] bodies = tile.SystemIndex < 0 ? null : GameState.systems[tile.SystemIndex].entities;
				Entity body = bodies != null && tile.EntityIndex < bodies.Length ? bodies[tile.EntityIndex] : null;
				if (body != null && body.GetAir(tile.X, tile.Z) == 105 && TileUtil.IsMinable(body.GetGround(tile.X, tile.Z)))
					return true;
			}
			return false;
		}
	}
}
