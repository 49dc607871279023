/*
 * Draws the body view each frame. The surface, particles, signs and ship go down first, so every
 * interface element drawn after them covers them. Only when showUi is on are the header, the line
 * for the tile under the ship, and one panel chosen by GameState.userInterface added. The chosen
 * panel is a machine window, or else the build menu or tracked template with the context menu. The
 * tile info, the general menu and the transmissions come last. Positions are body coordinates,
 * with the camera (bodyCamPosX, bodyCamPosZ) drawn at the middle of the screen. A tile's Z is its
 * body Z plus half the editable depth.
 */
namespace Game
{
	/* The body view (zoom 500): the surface round the ship, one cell a tile, with the ship, particles and signs, and over it
	 * the body's state, the tile under the ship, the build menu, the tile info and the menus of the body or of its sub-screen
	 */
	class BodyRenderer
	{
		/// <summary>
		/// Indexed by shipDirection % 4, so direction 0 draws ▲ and 1 draws ►, and any larger value
		/// wraps round.
		/// </summary>
		private static readonly char[] SHIP = { '▲', '►', '▼', '◄' };

		/// <summary>
		/// The draw order sets the stacking. The ship is drawn after the particles and signs so it
		/// stays visible, and the interface boxes are drawn after the world so they cover it.
		/// </summary>
		public void Draw()
		{
			System system = PlayerUtil.GetCurrentSystem();
			Entity entity = PlayerUtil.GetCurrentEntity(system);
			if (entity == null)
				return;
			DrawSurface(entity);
			DrawParticles(entity);
			DrawSigns(entity);
			DrawShip();
			if (!ProgramState.showUi)
				return;
			DrawHeader(system, entity, 1, 6);
			DrawTileUnderShip(entity, 1, 9);
			// Values 1 to 4 open a machine window in place of the build menu and context menu.
			// Every other value falls through to the default body controls.
			switch (GameState.userInterface)
			{
				case 1: DrawTerraformer(entity); break;
				case 2: DrawEnergyFunnel(system, entity); break;
				case 3: DrawShipFactory(entity); break;
				case 4: DrawPetroopPump(entity); break;
				default:
					// The box starts at screenWidth - 55 and spans x - 1 to x + 53, so it ends one
					// column short of the right edge.
					if (GameState.buildMenuOpen)
						DrawBuildMenu(ProgramState.screenWidth - 55, 13);
					else if (GameState.trackBuildTemplate > -1)
						DrawTemplate(Constant.BUILD_MENU[GameState.trackBuildTemplate], ProgramState.screenWidth - 55, 13, true);
					SdarsDrawUtil.DrawMenu(Sdars.BODY_CONTEXT_MENU, 0, ProgramState.screenHeight, false, false, false);
					break;
			}
			// The name is written at column 4 on the top row of the info box drawn at column 2, so
			// it sits inside that box's top edge.
			if (GameState.showInfoForTile > -1)
			{
				UiDrawUtil.DrawMultilineButton(ProgramState.language.GetTileInfo(GameState.showInfoForTile), ProgramState.neutralInterfaceColour, 2, 13, 2);
				Graphics2D.DrawText(ProgramState.language.GetTileName(GameState.showInfoForTile), 4, 13);
			}
			SdarsDrawUtil.DrawMenu(Sdars.EXTERIOR_GENERAL_MENU, ProgramState.screenWidth - 1, ProgramState.screenHeight, false, true, false);
			UiDrawUtil.DrawTransmissions(ProgramState.midScreenX - 13, -1);
		}

		// Screen position of a body position: the camera is at the middle of the screen
		private static int ScreenX(int bodyX) { return bodyX - GameState.bodyCamPosX + ProgramState.midScreenX; }
		/// <summary>
		/// For example, with bodyCamPosZ 10 and midScreenY 20, body Z 12 lands on screen row 22.
		/// </summary>
		private static int ScreenY(int bodyZ) { return bodyZ - GameState.bodyCamPosZ + ProgramState.midScreenY; }

		// The current side of the map, then the flippers two tiles beyond its left and right edges
		private void DrawSurface(Entity entity)
		{
			// Only tiles from this range are drawn. On a flippable body showing its flip side, the
			// range is width to 2·width − 1. Otherwise it is 0 to width − 1.
			int width = entity.GetEditableWidth(), depth = entity.GetEditableDepth();
			int from = entity.CanFlip() && GameState.flipSide ? width : 0;
			for (int sx = 0; sx < ProgramState.screenWidth; sx++)
				for (int sy = 0; sy < ProgramState.screenHeight; sy++)
				{
					int tileX = EntityUtil.GetTileX(entity, sx + GameState.bodyCamPosX - ProgramState.midScreenX);
					// Adding half the depth moves body Z 0 to the middle row of the map. With
					// depth 32, body Z −16 is tile row 0 and body Z 15 is row 31.
					int tileZ = sy + GameState.bodyCamPosZ - ProgramState.midScreenY + depth / 2;
					if (tileX < from || tileX >= from + width || tileZ < 0 || tileZ >= depth)
						continue;
					byte ground = entity.GetGroundRaw(tileX, tileZ), air = entity.GetAirRaw(tileX, tileZ), sky = entity.GetSkyRaw(tileX, tileZ);
					TileDrawUtil.DrawNormalGroundTile(ground, sx, sy, GameState.tileFrame, 0, 0, 16, false);
					// Air values 0 and 15 count as empty, matching the two clear tiles a map can
					// be filled with. On those cells the sky layer shows instead, with waves in
					// colour 15 and other sky tiles in 7.
					if (air != 0 && air != 15)
						TileDrawUtil.DrawNormalAirTile(air, sx, sy, GameState.tileFrame, 0, false);
					else if (sky != 0)
						Graphics2D.DrawCharacter(sky == TileUtil.WAVE ? (short) 15 : (short) 7, TileDrawUtil.GetLetter(sky), sx, sy);
				}
			if (entity.CanFlip())
			{
				Graphics2D.DrawCharacter(13, '«', ScreenX(-width - 2), ScreenY(0));
				Graphics2D.DrawCharacter(13, '»', ScreenX(2), ScreenY(0));
			}
			// The beam runs down from the top screen row and stops one row above the position
			// where the funnel was fired.
			if (GameState.energyFunnelFired > 0)
				Graphics2D.DrawVerticalLine('║', 13, -1, ScreenX(GameState.energyFunnelFiredPosX), 0, ScreenY(GameState.energyFunnelFiredPosY) - 1);
		}

		// A sign is a ¶ on its tile; standing on it shows its text
		private void DrawSigns(Entity entity)
		{
			// Both bounds are checked, so a signCount larger than the array cannot index past its
			// end. Null entries and signs on other bodies are skipped.
			for (int i = 0; i < GameState.signCount && i < GameState.signs.Length; i++)
			{
				Sign sign = GameState.signs[i];
				if (sign == null || sign.systemIndex != GameState.inSystem || sign.entityIndex != GameState.inEntity)
					continue;
				// This undoes DrawSurface's offset. The tile X goes back through
				// EntityUtil.GetBodyX, and half the depth is taken off the tile Z.
				int x = ScreenX(EntityUtil.GetBodyX(entity, sign.x)), y = ScreenY(sign.z - entity.GetEditableDepth() / 2);
				Graphics2D.DrawCharacter(15, 5, '¶', x, y);
				// The text box is centred over the sign and three rows above it. It appears only
				// while the player's current tile is the sign's tile.
				if (sign.x == GameState.transientPlayerTileX && sign.z == GameState.transientPlayerTileZ && !string.IsNullOrEmpty(sign.text))
					UiDrawUtil.DrawButton(sign.text, 5, x - sign.text.Length / 2 - 1, y - 3);
			}
		}

		private void DrawParticles(Entity entity)
		{
			// Each particle position is rounded to the nearest tile. A particle drawn as • while
			// its life is above 4 turns into · for its last four steps, and colour 0 falls back to
			// 14.
			int depth = entity.GetEditableDepth();
			foreach (ShipParticle particle in GameState.shipParticles)
				if (particle.life > 0)
					Graphics2D.DrawCharacter(particle.colour == 0 ? (short) 14 : particle.colour, particle.life > 4 ? '•' : '·',
						ScreenX(EntityUtil.GetBodyX(entity, (int) global::System.Math.Round(particle.x))), ScreenY((int) global::System.Math.Round(particle.z) - depth / 2));
		}

		private void DrawShip()
		{
			Graphics2D.DrawCharacter(15, 0, SHIP[GameState.shipDirection % 4], ScreenX(GameState.bodyPosX), ScreenY(GameState.bodyPosZ));
		}

		// Where the ship is, the body's ratings, chits and petroop
		private void DrawHeader(System system, Entity entity, int x, int y)
		{
			Language language = ProgramState.language;
			UiDrawUtil.DrawButton(entity.name + ", " + system.name + "  " + language.GetText("bodyRatings", entity.ratingScience, entity.ratingTourism, entity.ratingProduction)
				+ "  " + language.GetText("chits") + " " + GameState.chits + "  " + language.GetText("petroop") + " " + GameState.petroop + "/" + GameState.maxPetroop,
				ProgramState.neutralInterfaceColour, x, y);
		}

		// The ground and air under the ship, and how a machine there is doing
		private void DrawTileUnderShip(Entity entity, int x, int y)
		{
			Language language = ProgramState.language;
			string text = language.GetTileName(GameState.transientGroundTile);
			if (GameState.transientAirTile != 0 && GameState.transientAirTile != 15)
				text += " / " + language.GetTileName(GameState.transientAirTile);
			// Statuses 8 and 9 are swapped for tile 111. Status 8 on tile 111 shows as 2, and
			// status 8 on any other tile stays 8. Status 9 shows as 8 on tile 111 and as 2
			// elsewhere. Status 0 adds no text.
			int status = GameState.transientAirStatus;
			if (status == 8 || status == 9)
				status = (status == 8) == (GameState.transientAirTile == 111) ? 2 : 8;
			if (status > 0)
				text += ": " + language.GetText("airStatus" + status);
			if (GameState.mineTick > 0)
				text += "  " + language.GetText("mining");
			UiDrawUtil.DrawButton(text, 8, x, y);
		}

		// Each build with its cost: what the cargo holds of each resource, red where it is short
		private void DrawBuildMenu(int x, int y)
		{
			// Each template takes two rows, the name and then its cost, so the box is
			// BUILD_MENU.Length · 2 + 1 rows tall past its title.
			Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x - 1, y - 1, x + 53, y + Constant.BUILD_MENU.Length * 2 + 1);
			Graphics2D.DrawText(ProgramState.language.GetText("buildMenuTitle"), x + 1, y);
			for (int i = 0; i < Constant.BUILD_MENU.Length; i++)
			{
				BuildTemplate template = Constant.BUILD_MENU[i];
				bool chosen = i == GameState.buildChoice;
				if (chosen)
					Graphics2D.DrawBox(ProgramState.actionInterfaceColour, x, y + 1 + i * 2, x + 52, y + 2 + i * 2);
				// A leading * marks the template that is being tracked, and its icon goes at the
				// right end of the row, at x + 51.
				Graphics2D.DrawColouredText((i == GameState.trackBuildTemplate ? "* " : "  ") + ProgramState.language.GetTileName(template.tile), 15, x, y + 1 + i * 2);
				TileDrawUtil.DrawNormalAirTile(template.tile, x + 51, y + 1 + i * 2, 0, 0, false);
				DrawCost(template, x + 2, y + 2 + i * 2);
			}
		}

		private void DrawTemplate(BuildTemplate template, int x, int y, bool tracked)
		{
			string title = (tracked ? "* " : "") + ProgramState.language.GetTileName(template.tile);
			Graphics2D.DrawRoundedBox(ProgramState.neutralInterfaceColour, x - 1, y - 1, x + 53, y + 2);
			Graphics2D.DrawText(title, x + 1, y);
			DrawCost(template, x + 1, y + 1);
		}

		private void DrawCost(BuildTemplate template, int x, int y)
		{
			// Each row of resources holds {tile, quantity}. The entries are written one after
			// another on the same line, with x moving right by the length of each one.
			for (int r = 0; r < template.resources.GetLength(0); r++)
			{
				byte tile = template.resources[r, 0];
				int have = InventoryUtil.GetAmount(tile);
				string cost = ProgramState.language.GetTileName(tile) + " " + have + "/" + template.resources[r, 1] + " ";
				// Colour 10 shows when the cargo covers the cost and 12 when it is short. For
				// example, needing 2 of tile 128 while holding 1 writes "… 1/2 " in 12.
				Graphics2D.DrawColouredText(cost, have >= template.resources[r, 1] ? (short) 10 : (short) 12, x, y);
				x += cost.Length;
			}
		}

		private void DrawWindow(string title, string text, SdarsButton[] menu)
		{
			// The text box is drawn first and then the title over its top row at midScreenX − 28.
			// The window's menu goes along the bottom edge from the left.
			UiDrawUtil.DrawMultilineButton(text, ProgramState.neutralInterfaceColour, ProgramState.midScreenX - 30, 13, 2);
			Graphics2D.DrawText(title, ProgramState.midScreenX - 28, 13);
			SdarsDrawUtil.DrawMenu(menu, 0, ProgramState.screenHeight, false, false, false);
		}

		private void DrawTerraformer(Entity entity)
		{
			DrawWindow(ProgramState.language.GetTileName(215), ProgramState.language.GetText("terraformerKind", entity.subType) + "<br/>" + ProgramState.language.GetText("terraformerHelp"), Sdars.TERRAFORMER_MENU);
		}

		private void DrawEnergyFunnel(System system, Entity entity)
		{
			Language language = ProgramState.language;
			// The funnel window is uncharged unless the air tile under the ship is 217. In that
			// case it shows the charge from the science rating, plus a note when the system has no
			// sun.
			if (GameState.transientAirTile != 217)
			{
				DrawWindow(language.GetTileName(216), language.GetText("energyFunnelCharge", entity.ratingScience) + (SystemUtil.HasSun(system) ? "" : "<br/>" + language.GetText("energyFunnelNoSun")), Sdars.ENERGY_FUNNEL_UNCHARGED_MENU);
				return;
			}
			System aimed = GameState.systems[GameState.energyFunnelAimSystem];
			string text = language.GetText("energyFunnelAimSystem", aimed.name);
			// Zoomed in, the window lists the aimed system's bodies, marking the aimed one with >
			// and showing empty slots as -. Zoomed out, it lists the four neighbouring systems
			// instead.
			if (GameState.energyFunnelZoomedIn)
			{
				for (int i = 0; i < aimed.entities.Length; i++)
					text += "<br/>" + (i == GameState.energyFunnelAimEntity ? "> " : "  ") + (aimed.entities[i] == null ? "-" : aimed.entities[i].name);
				DrawWindow(language.GetTileName(217), text + "<br/>" + language.GetText("energyFunnelSystemHelp"), Sdars.ENERGY_FUNNEL_CHARGED_SYSTEM_MENU);
			}
			else
			{
				int[] neighbours = { aimed.n, aimed.s, aimed.w, aimed.e };
				string[] arrows = { "↑", "↓", "←", "→" };
				for (int i = 0; i < 4; i++)
					text += "<br/>" + arrows[i] + " " + (neighbours[i] > -1 && GameState.systems[neighbours[i]] != null ? GameState.systems[neighbours[i]].name : "-");
				DrawWindow(language.GetTileName(217), text, Sdars.ENERGY_FUNNEL_CHARGED_COSMOS_MENU);
			}
		}

		// The factory's list: a ship to commission for chits, or addons to install from the cargo
		private void DrawShipFactory(Entity entity)
		{
			Language language = ProgramState.language;
			// With no current menu the window is not drawn at all.
			if (GameState.currentMenu == null)
				return;
			string text = language.GetText("shipFactoryNeeds", entity.ratingProduction);
			for (int i = 0; i < GameState.currentMenu.Length; i++)
			{
				ShopItem item = GameState.currentMenu[i];
				// A BuyPrice above −1 is a ship commissioned for chits. For −1, the line shows how
				// many of that tile the cargo holds.
				text += "<br/>" + (i == GameState.menuChoice ? "> " : "  ") + language.GetTileName(item.ItemId) + "  "
					+ (item.BuyPrice > -1 ? item.BuyPrice + " " + language.GetText("chits") : language.GetText("inCargo", InventoryUtil.GetAmount((byte) item.ItemId)));
			}
			DrawWindow(language.GetTileName(Constant.TILE_PL_SYSTEM), text, Sdars.SHIP_FACTORY_MENU);
		}

		private void DrawPetroopPump(Entity entity)
		{
			// The price falls by one chit for every two points of science rating. For example, a
			// science rating of 100 gives 250 − 50 = 200.
			DrawWindow(ProgramState.language.GetTileName(126), ProgramState.language.GetText("petroopPumpPrice", 250 - entity.ratingScience / 2, GameState.petroop, GameState.maxPetroop), Sdars.PETROOP_PUMP_MENU);
		}
	}
}
