using System;

namespace Game
{
	/* Operations on the player's ship and the other ships of the cosmos
	 */
	class ShipUtil
	{
		public const int SELF_DESTRUCTED = 1;
		private const byte FUEL = 138;
		private const short FUEL_PER_PETROOP = 5;

		private static readonly Random random = new Random();
		private static readonly string[] COMPONENTS = { "cosmosDrive", "systemDrive", "communications", "telepopper" };

		// Clears the bridge chat and effects, and lists the ships here (keeping the selection while it is still in the list)
		public static void ResetBridge()
		{
			GameState.bridgeChatLeft        = GameState.bridgeChatRight = null;
			GameState.lastBridgeMessageTime = -1;
			GameState.encounterCountdown    = 0;
			GameState.drawEvasion           = GameState.drawRamLines = false;
			GameState.bridgeDrawOffsetX     = ProgramState.midScreenX;
			GameState.bridgeDrawOffsetY     = ProgramState.midScreenY;

			int ship = GameState.selectedShip, order = GameState.selectedOrder;
			InterfaceUtil.UpdateAvailableShips();
			if (ship < GameState.transientSystemShips.Count && order < Math.Max(1, GameState.transientSystemShips[ship].orders.Count))
			{
				GameState.selectedShip  = ship;
				GameState.selectedOrder = order;
			}
		}

		public static void AddLeftBridgeChat(string text, int crewIndex)
		{
			GameState.bridgeChatLeft        = text;
			GameState.bridgeChatLeftCrew    = crewIndex;
			GameState.lastBridgeMessageTime = ProgramUtil.GetMillis();
		}

		public static void AddRightBridgeChat(string text, int crewIndex)
		{
			GameState.bridgeChatRight       = text;
			GameState.bridgeChatRightCrew   = crewIndex;
			GameState.lastBridgeMessageTime = ProgramUtil.GetMillis();
		}

		// The player's ship is lost (cause 1 self-destruct, 3 eaten by a Guttelus): the game ends unsaved, back to the main menu
		public static void Destroy(int cause)
		{
			GameState.destructionSystemOn  = false;
			GameState.destructionCountdown = GameState.destructionCode = 0;
			ProgramState.typing            = false;
			ProgramState.menuMode          = 0;
			ProgramState.mode              = 4;
			ProgramUtil.Warn(ProgramState.language.GetText("shipDestroyed" + cause));
		}

		public static void AddRandomDamage(int count)
		{
			for (int i = 0; i < count; i++)
			{
				int component = random.Next(GameState.shipComponents.Length);
				GameState.shipComponents[component] = true;
				ProgramUtil.Warn(ProgramState.language.GetText("componentDamaged", ProgramState.language.GetText(COMPONENTS[component])));
			}
		}

		// A new ship of the player's fleet where the player is, captained by the crew member's species
		public static bool Add(int crewIndex)
		{
			if (GameState.ships == null || GameState.shipCount >= GameState.ships.Length)
			{
				return false;
			}
			GameState.ships[GameState.shipCount++] = new Ship
			{
				name    = LanguageUtil.GenerateUnknownName(),
				faction = FactionType.Mine,
				species = GameState.crew[crewIndex, Constant.CREW_KEY_TYPE],
				cosmosX = GameState.cosmosPosX,
				cosmosZ = GameState.cosmosPosZ,
				active  = true
			};
			return true;
		}

		// Every 100 ms: fuel turns into petroop when the engineers have it on (5 fuel a petroop, twice as fast with the fuel
		// injector). Each active ship of the fleet moves a step on the cosmos map toward its current order's system; there it
		// goes on to its next order. On an evade order it holds back from a system where a pirate ship is
		public static void ProcessShips()
		{
			ProcessFuelConversion();
			for (int i = 0; i < GameState.shipCount; i++)
			{
				Ship ship = GameState.ships[i];
				if (ship == null || ship.faction != FactionType.Mine || !ship.active || !ship.HasOrders())
				{
					continue;
				}
				if (ship.orderIndex >= ship.orders.Count)
				{
					ship.orderIndex = 0;
				}
				int[] order  = ship.orders[ship.orderIndex];
				System target = GameState.systems[order[0]];
				if (ship.cosmosX == target.x && ship.cosmosZ == target.z)
				{
					ship.orderIndex = (ship.orderIndex + 1) % ship.orders.Count;
				}
				else if (order[4] == Constant.EVADE_ORDER && HasPirate(target))
				{
					if (ship.warnings && ship.currentAction != Constant.EVADE_ORDER)
					{
						ProgramUtil.Warn(ProgramState.language.GetText("shipEvading", ship.name, target.name));
					}
					ship.currentAction = Constant.EVADE_ORDER;
				}
				else
				{
					ship.cosmosX += Math.Sign(target.x - ship.cosmosX);
					ship.cosmosZ += Math.Sign(target.z - ship.cosmosZ);
					ship.currentAction = Constant.NAVIGATION_ORDER;
					if (ship.warnings && ship.cosmosX == target.x && ship.cosmosZ == target.z)
					{
						ProgramUtil.Message(ProgramState.language.GetText("shipReached", ship.name, target.name));
					}
				}
			}
		}

		private static void ProcessFuelConversion()
		{
			if (GameState.convertFuelToPetroop && GameState.petroop < GameState.maxPetroop && InventoryUtil.GetAmount(FUEL) >= FUEL_PER_PETROOP &&
			    ++GameState.fuelConversionTicks >= (AttributeUtil.Contains(GameState.addons, (byte) Addon.FuelInjector) ? 50 : 100))
			{
				InventoryUtil.Take(FUEL, FUEL_PER_PETROOP);
				GameState.petroop++;
				GameState.fuelConversionTicks = 0;
			}
		}

		private static bool HasPirate(System system)
		{
			for (int i = 0; i < GameState.shipCount; i++)
			{
				Ship ship = GameState.ships[i];
				if (ship != null && ship.faction == FactionType.Pirate && ship.cosmosX == system.x && ship.cosmosZ == system.z)
				{
					return true;
				}
			}
			return false;
		}

		// Every second while the self-destruct counts down: a beep a second, and the ship is lost at zero
		public static void ProcessSelfDestructCountdown(Beeper beeper)
		{
			if (GameState.destructionSystemOn && GameState.destructionCountdown > 0)
			{
				GameState.destructionCountdown--;
				beeper.BeepError();
				InteriorUtil.UpdateInteriorCountdownReadout();
				if (GameState.destructionCountdown == 0)
				{
					Destroy(SELF_DESTRUCTED);
				}
			}
		}
	}
}
