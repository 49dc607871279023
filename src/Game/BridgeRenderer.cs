/*
 * Draws the bridge in layers. The window on the current body comes first, then the two crew chat
 * lines. Next comes the lower panel chosen by GameState.bridgeInterface (stats, actions or local
 * ships), each with its own context menu, followed by the room menu. On top go the self-destruct
 * strip and the transmissions overlay. Other interface values draw no panel. The local ships panel
 * keeps the selected ship visible in an 18-row list. For the player's own ships it shows their
 * queued orders; for others it shows the price.
 */
using System;

namespace Game
{
	/* The bridge (room 13): the view out of the window, the bridge chat, and the panel that GameState.bridgeInterface selects
	 */
	class BridgeRenderer
	{
		/// <summary>
		/// PANEL_Y is the top row of the lower panel; LIST_ROWS is how many ships the local list
		/// shows at once.
		/// </summary>
		private const int PANEL_Y = 30, LIST_ROWS = 18;
		/// <summary>
		/// Language keys of the ship components, in the same order as GameState.shipComponents.
		/// </summary>
		private static readonly string[] COMPONENTS = { "cosmosDrive", "systemDrive", "communications", "telepopper" };
		private readonly Random random = new Random();

		public void Draw()
		{
			System system = PlayerUtil.GetCurrentSystem();
			Entity entity = PlayerUtil.GetCurrentEntity(system);
			DrawWindow(system, entity);
			DrawChat(GameState.bridgeChatLeft, GameState.bridgeChatLeftCrew, false);
			DrawChat(GameState.bridgeChatRight, GameState.bridgeChatRightCrew, true);
			switch (GameState.bridgeInterface)
			{
				case Constant.VIEW_INTERFACE:
					DrawStats();
					SdarsDrawUtil.DrawMenu(Sdars.BRIDGE_STATS_CONTEXT_MENU, 0, ProgramState.screenHeight, false, false, false);
					break;
				case Constant.ACTIONS_INTERFACE:
					DrawActions();
					SdarsDrawUtil.DrawMenu(Sdars.BRIDGE_ACTIONS_CONTEXT_MENU, 0, ProgramState.screenHeight, false, false, false);
					break;
				case Constant.ORDER_INTERFACE:
					DrawLocalShips();
					SdarsDrawUtil.DrawMenu(Sdars.BRIDGE_LOCAL_SHIPS_CONTEXT_MENU, 0, ProgramState.screenHeight, false, false, false);
					break;
			}
			SdarsDrawUtil.DrawMenu(Sdars.ROOM_GENERAL_MENU, ProgramState.screenWidth - 1, ProgramState.screenHeight, false, true, false);
			// The destruction strip spans row 28 across the screen. Its text depends on whether
			// the countdown has started.
			if (GameState.destructionSystemOn)
			{
				Graphics2D.DrawBox(4, 0, 28, ProgramState.screenWidth - 1, 28);
				Graphics2D.DrawCentreText(ProgramState.language.GetText(GameState.destructionCountdown > 0 ? "destructCounting" : "destructArmed"), ProgramState.midScreenX, 28);
				// Shows as many letters of "DEAD" as destructionCode holds.
				Graphics2D.DrawText("DEAD".Substring(0, GameState.destructionCode), 1, 28);
				if (GameState.destructionCountdown > 0)
				{
					UiDrawUtil.DrawCountdownClock(ProgramState.midScreenX - 6, 2);
				}
			}
			UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
		}

		// The current body (shaken by a ram, swaying on evasion) in a black window, and where the ship is
		private void DrawWindow(System system, Entity entity)
		{
			Graphics2D.DrawRoundedBox(8, 9, 1, 110, 22);
			Graphics2D.DrawBox(0, 10, 2, 109, 21);
			Graphics2D.DrawText(ProgramState.language.GetText("bridge"), 0, 0);
			string at = entity != null ? ProgramState.language.GetText("bridgeAt", entity.name, system.name) : ProgramState.language.GetText("bridgeInSystem", system.name);
			Graphics2D.DrawRightText(at, ProgramState.screenWidth - 1, 0);
			// The vertical offset is shifted so that a bridgeDrawOffsetY equal to midScreenY puts
			// the body on row 11, the middle of window rows 2 to 21.
			int x = GameState.bridgeDrawOffsetX, y = GameState.bridgeDrawOffsetY - ProgramState.midScreenY + 11;
			// Bodies with a width are drawn at 0.4 scale. Others are shown as their name in
			// brackets.
			if (entity != null && entity.GetWidth() > 0)
			{
				SpaceDrawUtil.DrawScaledRoundEntity(entity, x, y, true, 0.4f);
			}
			else if (entity != null)
			{
				// Subtracting 3 accounts for the "<( " prefix: for "Io" the text "<( Io )>" is 8
				// wide and starts at x-4, so it is centred on x.
				Graphics2D.DrawColouredText("<( " + entity.name + " )>", 14, x - entity.name.Length / 2 - 3, y);
			}
			if (GameState.drawRamLines)
			{
				// Four diagonals run in from the window corners, 3 columns across per row. The
				// top-left one goes from (12,2) to (36,10), stopping just short of the middle row.
				for (int i = 0; i < 9; i++)
				{
					Graphics2D.DrawCharacter(12, '\\', 12 + i * 3, 2 + i);
					Graphics2D.DrawCharacter(12, '/', 107 - i * 3, 2 + i);
					Graphics2D.DrawCharacter(12, '/', 12 + i * 3, 20 - i);
					Graphics2D.DrawCharacter(12, '\\', 107 - i * 3, 20 - i);
				}
			}
		}

		// A line of the bridge chat with the speaking crew member's portrait: left side for the left chat, right for the right
		private void DrawChat(string text, int crewIndex, bool right)
		{
			if (text == null)
			{
				return;
			}
			// A negative crew index falls back to crew slot 0.
			int slot = Math.Max(0, crewIndex);
			int x = right ? ProgramState.screenWidth - 8 : 1;
			ImageDrawUtil.DrawCharacterFrame(CrewUtil.GetPortraitFrame(GameState.crew[slot, Constant.CREW_KEY_TYPE]), x, 23);
			string name = CrewUtil.GetName(GameState.crew[slot, Constant.CREW_KEY_TYPE], GameState.crew[slot, Constant.CREW_KEY_RANK]);
			if (right)
			{
				Graphics2D.DrawRightText(name, x - 2, 23);
				// On the right the button is placed so its end falls short of the portrait, since
				// the text grows leftwards by its length.
				UiDrawUtil.DrawButton(text, ProgramState.neutralInterfaceColour, x - 5 - text.Length, 25);
			}
			else
			{
				Graphics2D.DrawText(name, x + 9, 23);
				UiDrawUtil.DrawButton(text, ProgramState.neutralInterfaceColour, x + 9, 25);
			}
		}

		// Petroop, chits, components and damage, toggles, addons and crew
		private void DrawStats()
		{
			int x = 22, y = PANEL_Y;
			Graphics2D.DrawRoundedBox(ProgramState.actionInterfaceColour, 20, y - 1, 99, y + 19);
			Graphics2D.DrawText(ProgramState.language.GetText("stats"), x, y);
			Graphics2D.DrawText(ProgramState.language.GetText("petroop") + ": " + GameState.petroop + "/" + GameState.maxPetroop, x, y + 2);
			Graphics2D.DrawText(ProgramState.language.GetText("chits") + ": " + GameState.chits, x, y + 3);
			Graphics2D.DrawText(ProgramState.language.GetText("fine") + ": " + GameState.fine, x, y + 4);
			Graphics2D.DrawText(ProgramState.language.GetText("shipComponents"), x, y + 6);
			for (int i = 0; i < COMPONENTS.Length; i++)
			{
				Graphics2D.DrawText(ProgramState.language.GetText(COMPONENTS[i]), x + 2, y + 7 + i);
				// A true entry marks the component as damaged, drawn red; false draws "working" in
				// green.
				bool damaged = GameState.shipComponents[i];
				Graphics2D.DrawColouredText(ProgramState.language.GetText(damaged ? "damaged" : "working"), damaged ? (short) 12 : (short) 10, x + 20, y + 7 + i);
			}
			DrawToggles(x, y + 12);
			x = 62;
			Graphics2D.DrawText(ProgramState.language.GetText("addons"), x, y + 2);
			int row = y + 3;
			// Zero bytes are empty addon slots and are skipped. Each addon's name comes from the
			// tile offset by the addon value minus one.
			foreach (byte addon in GameState.addons)
			{
				if (addon > 0)
				{
					Graphics2D.DrawText(ProgramState.language.GetTileName(Constant.EXT_TYPE_SHIP_STA_HP + addon - 1), x + 2, row++);
				}
			}
			// An unchanged row means no addon was listed, so a grey placeholder is drawn instead.
			if (row == y + 3)
			{
				Graphics2D.DrawColouredText(ProgramState.language.GetText("noAddons"), 8, x + 2, row++);
			}
			// The pre-increment leaves a blank row between the addons and the crew heading.
			Graphics2D.DrawText(ProgramState.language.GetText("crew"), x, ++row);
			for (int i = 0; i < GameState.crew.GetLength(0); i++)
			{
				if (GameState.crew[i, Constant.CREW_KEY_TYPE] > 0)
				{
					Graphics2D.DrawText(CrewUtil.GetName(GameState.crew[i, Constant.CREW_KEY_TYPE], GameState.crew[i, Constant.CREW_KEY_RANK]), x + 2, ++row);
				}
			}
		}

		private void DrawToggles(int x, int y)
		{
			string[] names = { "shields", "parkingOrbit", "dampeners" };
			bool[] states = { GameState.shields, GameState.parkingOrbit, GameState.dampeners };
			for (int i = 0; i < names.Length; i++)
			{
				UiDrawUtil.DrawTrafficLight(states[i], x, y + i);
				Graphics2D.DrawText(ProgramState.language.GetText(names[i]) + ": " + ProgramState.language.GetText(states[i] ? "on" : "off"), x + 2, y + i);
			}
		}

		private void DrawActions()
		{
			SdarsDrawUtil.DrawMenu(Sdars.BRIDGE_ACTIONS_MENU, 2, PANEL_Y, false, false, true);
			DrawToggles(40, PANEL_Y);
		}

		// The ships here (and the whole fleet), the selected one's portrait, and its orders or what can be done with it
		private void DrawLocalShips()
		{
			Graphics2D.DrawText(ProgramState.language.GetText("localShips"), 2, PANEL_Y - 1);
			Graphics2D.DrawText(ProgramState.language.GetText("localShipsHelp"), 2, 57);
			if (GameState.transientSystemShips == null || GameState.transientSystemShips.Count == 0)
			{
				Graphics2D.DrawColouredText(ProgramState.language.GetText("noLocalShips"), 8, 2, PANEL_Y + 1);
				return;
			}
			// The list scrolls so the selected ship stays on the last visible row. With
			// selectedShip 20, first is 3 and rows 3 to 20 are drawn.
			int first = Math.Max(0, GameState.selectedShip - LIST_ROWS + 1);
			for (int i = first; i < GameState.transientSystemShips.Count && i < first + LIST_ROWS; i++)
			{
				Ship ship = GameState.transientSystemShips[i];
				bool selected = i == GameState.selectedShip;
				Graphics2D.DrawColouredText((selected ? "► " : "  ") + ship.name + " (" + ProgramState.language.GetText("faction" + ship.faction) + ")",
					selected ? ProgramState.actionInterfaceColour : (short) 15, 2, PANEL_Y + 1 + i - first);
			}
			// The selection is clamped to the last ship, so a stale index after the list shrinks
			// still shows a ship.
			Ship chosen = GameState.transientSystemShips[Math.Min(GameState.selectedShip, GameState.transientSystemShips.Count - 1)];
			int x = 48, y = PANEL_Y + 1;
			if (ProgramUtil.GetMillis() < GameState.transmissionStaticUpdate)
			{
				for (int i = 0; i < 7; i++)
					for (int j = 0; j < 3; j++)
						Graphics2D.DrawCharacter(7, "░▒▓"[random.Next(3)], x + i, y + j);
			}
			else
			{
				ImageDrawUtil.DrawCharacterFrame(CrewUtil.GetPortraitFrame(chosen.species), x, y);
			}
			Graphics2D.DrawText(chosen.name, x + 9, y);
			Graphics2D.DrawText(ProgramState.language.GetText("faction" + chosen.faction), x + 9, y + 1);
			// Ships not of the player's faction show a price and the non-friend menu, then the
			// panel ends.
			if (chosen.faction != FactionType.Mine)
			{
				// Pirates cost PIRATE_COST. A ship of the featured species (Doggo in doggos mode,
				// otherwise Iskelbian) costs ISKELBIAN_COST. Every other ship costs BASIC_COST.
				int cost = chosen.faction == FactionType.Pirate ? Constant.PIRATE_COST
					: chosen.species == (GameState.doggos ? CrewSpecies.Doggo : CrewSpecies.Iskelbian) ? Constant.ISKELBIAN_COST : Constant.BASIC_COST;
				Graphics2D.DrawText(ProgramState.language.GetText("price", cost), x + 9, y + 2);
				SdarsDrawUtil.DrawMenu(Sdars.BRIDGE_FLEET_MANAGEMENT_NON_FRIEND_LEFT_MENU, x, y + 4, false, false, true);
				return;
			}
			// The location is the system's name when one sits at the ship's cosmos coordinates,
			// otherwise the raw coordinates.
			int index = CosmosUtil.FindSystemIndex(chosen.cosmosX, chosen.cosmosZ);
			Graphics2D.DrawText(ProgramState.language.GetText("shipAt", index > -1 ? GameState.systems[index].name : "(" + chosen.cosmosX + ", " + chosen.cosmosZ + ")"), x + 9, y + 2);
			UiDrawUtil.DrawTrafficLight(chosen.warnings, x, y + 4);
			Graphics2D.DrawText(ProgramState.language.GetText("sdarsWarnOrders"), x + 2, y + 4);
			UiDrawUtil.DrawTrafficLight(chosen.active, x + 24, y + 4);
			Graphics2D.DrawText(ProgramState.language.GetText("sdarsOrdersActive"), x + 26, y + 4);
			Graphics2D.DrawText(ProgramState.language.GetText(chosen.HasOrders() ? "orders" : "noOrders"), x, y + 6);
			// At most 10 orders are listed. Each order array holds the system index, an entity
			// index (a missing body gives no place name), two coordinates and the order type. The
			// ► arrow marks the order being carried out, and the colour marks the order selected
			// for editing.
			for (int i = 0; i < chosen.orders.Count && i < 10; i++)
			{
				int[] order = chosen.orders[i];
				System system = GameState.systems[order[0]];
				string place = order[1] > -1 && order[1] < system.entities.Length && system.entities[order[1]] != null ? system.entities[order[1]].name + ", " : "";
				string text = (i == chosen.orderIndex ? "► " : "  ") + (i + 1) + ". " + ProgramState.language.GetText("orderType" + order[4]) + " " + place + system.name + " (" + order[2] + ", " + order[3] + ")";
				Graphics2D.DrawColouredText(text, i == GameState.selectedOrder ? ProgramState.actionInterfaceColour : (short) 15, x, y + 7 + i);
			}
			SdarsDrawUtil.DrawMenu(Sdars.BRIDGE_FLEET_MANAGEMENT_FRIEND_LEFT_MENU, x, y + 18, false, false, true);
			SdarsDrawUtil.DrawMenu(Sdars.BRIDGE_FLEET_MANAGEMENT_FRIEND_RIGHT_MENU, x + 24, y + 18, false, false, true);
		}
	}
}
