/*
 * Plays the body view (zoom 500) through keys sent by GameDriver and checks tiles, cargo and state
 * afterwards. Land builds a one-system cosmos with a home planet and a generated barren planet,
 * resets the GameState fields the body view reads, puts the ship at the planet's middle and runs
 * three frames. Each test then writes raw ground and air tile ids around (X, Z), the tile under
 * the ship, and presses keys. A few tests call InventoryUtil or FloodFillUtil directly instead of
 * going through keys.
 */
using System;
using System.IO;
using System.Threading;
using Game;
using Xunit;

namespace Game.Tests
{
	/* The body view (zoom 500): moving, building, resources, machines, signs, interfaces and cutscenes, played through keys
	 */
	public class SurfaceTests
	{
		// The ship stands on the planet's tile (64, 32) at body position (-64, 0)
		private const int X = 64, Z = 32;

		private readonly GameDriver game = new GameDriver();
		private Game.System system;
		/// <summary>
		/// Set by Land; InterfacingWithAStationDocksIntoTheWalkingView points it at the station
		/// that replaces the planet.
		/// </summary>
		private Entity planet;

		// A cosmos of one lit system with a home planet and a bare planet with an atmosphere; the ship on the bare planet,
		// a captain aboard, an empty cargo bay
		private void Land(byte type = 3)
		{
			game.ToMenu();
			// A type 2 system at the origin with the planet 60 from it; GenerateBarrenPlanetMap
			// fills the planet's tiles before it joins the system.
			system = new Game.System("Testland", 2, 0, 0, 0);
			planet = new Entity("Testworld", type, 0, 60, 0);
			CosmosGenerator.GenerateBarrenPlanetMap(planet, true, false, 0, 0, false);
			system.entities = new[] { new Entity("Home", 3, 0, 40, 0), planet };
			GameState.systems = new[] { system };
			GameState.systemCount = 1;
			GameState.inSystem = 0;
			GameState.inEntity = 1;
			// All three special systems are set to -1 so none of them is this one;
			// DeconstructingGivesTheCostBackAndBackspaceDoesTheSame sets lintorianSystem to 0 to
			// hide the tile menu.
			GameState.lintorianSystem = GameState.beeboopSystem = GameState.grogSystem = -1;
			GameState.crew = new byte[6, 2];
			GameState.crew[0, 0] = 1;
			GameState.crew[0, 1] = 1;
			GameState.inventory = new short[30, 2];
			GameState.ships = new Ship[4];
			GameState.shipCount = 0;
			// No active tiles and no particles carry over from an earlier test.
			GameState.activeTiles = null;
			ParticleUtil.Reset();
			GameState.chits = 1000;
			GameState.petroop = 0;
			GameState.maxPetroop = 10;
			// Room for 1024 signs, with none placed yet.
			GameState.signs = new Sign[1024];
			GameState.signCount = 0;
			GameState.trackBuildTemplate = -1;
			GameState.buildChoice = 0;
			GameState.buildMenuOpen = false;
			GameState.userInterface = 0;
			GameState.perspective = 0;
			GameState.zoom = GameState.targetZoom = GameState.lastZoom = 500;
			GameState.zoomReal = 500;
			GameState.flipSide = false;
			GameState.shipDirection = 0;
			// On a planet that can flip, the ship starts at minus half the editable width; with a
			// width of 128 that is -64, which puts the ship over tile X = 64.
			GameState.bodyPosX = GameState.bodyCamPosX = planet.CanFlip() ? -planet.GetEditableWidth() / 2 : 0;
			GameState.bodyPosZ = GameState.bodyCamPosZ = 0;
			ProgramState.transitionCinematicsMode = 0;
			ProgramState.mode = 5;
			// Three frames pass before any test reads the view or presses a key.
			game.Frames(3);
		}

		private void Choose(byte tile)
		{
			// Stores the index of the BUILD_MENU entry that builds this tile; a missing tile gives
			// -1, which the byte cast turns into 255.
			GameState.buildChoice = (byte) Array.FindIndex(Constant.BUILD_MENU, t => t.tile == tile);
		}

		[Fact]
		public void TheBodyViewShowsTheSurfaceTheShipAndTheBuildMenuWithCosts()
		{
			Land();
			// A mine (105) three tiles right of the ship must show as 'M' three cells right of the
			// ship's '▲' at the middle of the screen, one tile per cell.
			planet.SetAirRaw(X + 3, Z, 105);
			game.Press('u');
			game.Frames(30); // the menus slide in
			string screen = GameDriver.Screen();
			Assert.Equal('▲', Graphics2D.screen[ProgramState.midScreenX, ProgramState.midScreenY].Character);
			Assert.Equal('M', Graphics2D.screen[ProgramState.midScreenX + 3, ProgramState.midScreenY].Character);
			Assert.Contains("Testworld", screen);
			Assert.Contains(ProgramState.language.GetTileName(109), screen);
			// Each cost line shows held over needed, here 0/1 because the cargo is empty.
			Assert.Contains(ProgramState.language.GetTileName(128) + " 0/1", screen);
			Assert.Contains(ProgramState.language.GetTileName(132) + " 0/1", screen); // a second material's cost is whole on the screen
			Assert.Contains(ProgramState.language.GetText("sdarsDeconstruct"), screen);
		}

		[Fact]
		public void ArrowsMoveTheShipAndTheCameraFollows()
		{
			Land();
			// Right and then 'd' each move the ship one tile, from -64 to -62, and leave it facing
			// direction 1.
			game.Press(ConsoleKey.RightArrow);
			game.Press('d');
			Assert.Equal(-62, GameState.bodyPosX);
			Assert.Equal(1, GameState.shipDirection);
			// After 25 steps down the ship is at z 25 and the camera at 15, ten behind; the tile
			// under the ship is the start tile plus the offsets, (66, 57).
			for (int i = 0; i < 25; i++)
				game.Press(ConsoleKey.DownArrow);
			Assert.Equal(25, GameState.bodyPosZ);
			Assert.Equal(15, GameState.bodyCamPosZ);
			Assert.Equal(X + 2, GameState.transientPlayerTileX);
			Assert.Equal(Z + 25, GameState.transientPlayerTileZ);
		}

		[Fact]
		public void WalkingOverTheEdgeOrPressingFCrossesToTheOtherSide()
		{
			Land();
			// From bodyPosX 1, one step right crosses the edge: the ship reappears at -128 on the
			// other side over tile 128, and 'f' flips back.
			GameState.bodyPosX = GameState.bodyCamPosX = 1;
			game.Press(ConsoleKey.RightArrow);
			Assert.True(GameState.flipSide);
			Assert.Equal(-128, GameState.bodyPosX);
			Assert.Equal(128, GameState.transientPlayerTileX);
			game.Press('f');
			Assert.False(GameState.flipSide);
		}

		[Fact]
		public void OZoomsOutToTheSystemWhereTheShipDriftsAwayUnlessInParkingOrbit()
		{
			Land();
			// 'o' zooms out to the system (zoom 100), remembering the body in lastEntity and
			// keeping it as the target. 'g' goes back and frames run until the body is available;
			// with parkingOrbit set, 'i' and then 'o' leave inEntity on the body.
			game.Press('o');
			Assert.Equal(100, GameState.zoom);
			Assert.Equal(1, GameState.lastEntity);
			Assert.Equal((-1, 1), (GameState.inEntity, GameState.targetEntity)); // off the body; G goes back to it
			game.Press('g');
			game.FramesUntil(() => GameState.bodyAvailable);
			GameState.parkingOrbit = true;
			game.Press('i');
			game.Press('o');
			Assert.Equal(1, GameState.inEntity);
		}

		[Fact]
		public void BuildMenuOpensChoosesAndBuildsAMineOnOreWhenTheCargoHoldsItsCost()
		{
			Land();
			// Ore ground 5 under the ship and three of tile 128 in the hold; building the mine
			// takes two of them, leaving one.
			planet.SetGroundRaw(X, Z, 5);
			InventoryUtil.Give(128, 3);
			game.Press('u');
			Assert.True(GameState.buildMenuOpen);
			// Control with Down or Up moves the build choice, and Up twice from 1 wraps past 0 to
			// the last entry.
			game.Press(ConsoleKey.DownArrow, '\0', ConsoleModifiers.Control);
			Assert.Equal(1, GameState.buildChoice);
			game.Press(ConsoleKey.UpArrow, '\0', ConsoleModifiers.Control);
			game.Press(ConsoleKey.UpArrow, '\0', ConsoleModifiers.Control);
			Assert.Equal(Constant.BUILD_MENU.Length - 1, GameState.buildChoice);
			Choose(105);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(105, planet.GetAirRaw(X, Z));
			Assert.Equal(1, InventoryUtil.GetAmount(128));
			Assert.Equal(ProgramState.language.GetText("built", ProgramState.language.GetTileName(105)), ProgramState.message);
		}

		[Fact]
		public void BuildingWarnsWhyItCannot()
		{
			Land();
			game.Press('u');
			Choose(105);
			// The failures are checked in order, each with its own warning: too little cargo, then
			// ground that is not ore, then a yard off the map. None of them takes cargo, so all 5
			// of tile 128 stay.
			game.Press(ConsoleKey.Enter);
			Assert.Equal(ProgramState.language.GetText("warnBuildInsufficient"), ProgramState.warning);
			InventoryUtil.Give(128, 5);
			game.Press(ConsoleKey.Enter);
			Assert.Equal(ProgramState.language.GetText("warnBuildNotClear"), ProgramState.warning); // no ore here
			Choose(109);
			GameState.bodyPosX = GameState.bodyCamPosX = 0; // off the map
			game.Press(ConsoleKey.Enter);
			Assert.Equal(ProgramState.language.GetText("warnBuildInvalid"), ProgramState.warning);
			Assert.Equal(5, InventoryUtil.GetAmount(128));
		}

		[Fact]
		public void KPinsTheRecipeAndPPlacesThenRemovesAPlan()
		{
			Land();
			game.Press('u');
			// 'k' pins the chosen recipe (1) and unpins it again (-1); 'p' places a plan tile 239
			// in the air, and a second 'p' clears it back to 15.
			game.Press(ConsoleKey.DownArrow, '\0', ConsoleModifiers.Control);
			game.Press('k');
			Assert.Equal(1, GameState.trackBuildTemplate);
			game.Press('k');
			Assert.Equal(-1, GameState.trackBuildTemplate);
			game.Press('p');
			Assert.Equal(239, planet.GetAirRaw(X, Z));
			game.Press('p');
			Assert.Equal(15, planet.GetAirRaw(X, Z));
		}

		[Fact]
		public void DeconstructingGivesTheCostBackAndBackspaceDoesTheSame()
		{
			Land();
			// Deconstructing a refinery (107) with 't' refunds three of 128 and one of 130 and
			// clears the air to 15.
			planet.SetAirRaw(X, Z, 107);
			game.Press('t');
			Assert.Equal(15, planet.GetAirRaw(X, Z));
			Assert.Equal(3, InventoryUtil.GetAmount(128));
			Assert.Equal(1, InventoryUtil.GetAmount(130));
			planet.SetAirRaw(X, Z, 91); // a refinery switched off
			// A switched-off refinery refunds the same three of 128 through Backspace, 3 + 3 = 6.
			game.Press(ConsoleKey.Backspace);
			Assert.Equal(6, InventoryUtil.GetAmount(128));
			// A yard (ground 109) turns back into ground 99 and returns one of tile 128, bringing
			// the count to 7.
			planet.SetGroundRaw(X, Z, 109);
			game.Press('t');
			Assert.Equal(99, planet.GetGroundRaw(X, Z));
			Assert.Equal(7, InventoryUtil.GetAmount(128));
			planet.SetAirRaw(X, Z, 235); // a crashed ship: old parts and its log
			int transmissions = GameState.transmissions.Count;
			game.Press('t');
			// The crashed ship gives between 2 and 9 of tile 49 and adds one transmission.
			Assert.InRange(InventoryUtil.GetAmount(49), 2, 9);
			Assert.Equal(transmissions + 1, GameState.transmissions.Count);
			GameState.lintorianSystem = 0; // where the tile menu is hidden, Backspace deconstructs nothing either
			planet.SetAirRaw(X, Z, 107);
			game.Press(ConsoleKey.Backspace);
			Assert.Equal(107, planet.GetAirRaw(X, Z));
		}

		[Fact]
		public void GSwitchesAMachineOffAndOnAndIShowsTheTileInfo()
		{
			Land();
			// 'g' switches machine 106 to tile 90 and back again. 'i' opens its info, whose second
			// part after the first <br/> appears on the screen, and 'x' closes it.
			planet.SetAirRaw(X, Z, 106);
			game.Press('g');
			Assert.Equal(90, planet.GetAirRaw(X, Z));
			game.Press('g');
			Assert.Equal(106, planet.GetAirRaw(X, Z));
			game.Press('i');
			Assert.Equal(106, GameState.showInfoForTile);
			Assert.Contains(ProgramState.language.GetTileInfo(106).Split("<br/>")[1], GameDriver.Screen());
			game.Press('x');
			Assert.Equal(-1, GameState.showInfoForTile);
		}

		[Fact]
		public void MMinesTheGroundInItsTimeWithDigParticles()
		{
			Land();
			// Mining ground 4 starts a countdown in mineTick, and the ship cannot move while it
			// runs. Once it reaches 0, one of tile 4 is in the cargo and the ground is still 4.
			planet.SetGroundRaw(X, Z, 4);
			game.Press('m');
			Assert.True(GameState.mineTick > 0);
			game.Press(ConsoleKey.RightArrow);
			Assert.Equal(-64, GameState.bodyPosX); // held while mining
			Assert.Contains(GameState.shipParticles, p => p.life > 0);
			game.FramesFor(2300);
			Assert.Equal(0, GameState.mineTick);
			Assert.Equal(1, InventoryUtil.GetAmount(4));
			Assert.Equal(4, planet.GetGroundRaw(X, Z));
		}

		[Fact]
		public void LCollectsTheItemsOfAKindFromTheWholeYard()
		{
			Land();
			for (int i = 0; i < 4; i++)
				planet.SetGroundRaw(X + i, Z, 109);
			// A yard of four tiles (ground 109) holds two 33s and a 34, and another 33 lies at X +
			// 5 past the yard's end; 'l' collects only the two 33s on the yard.
			planet.SetAirRaw(X, Z, 33);
			planet.SetAirRaw(X + 2, Z, 33);
			planet.SetAirRaw(X + 3, Z, 34);
			planet.SetAirRaw(X + 5, Z, 33); // not on the yard
			game.Press('l');
			Assert.Equal(2, InventoryUtil.GetAmount(33));
			Assert.Equal(15, planet.GetAirRaw(X + 2, Z));
			Assert.Equal(34, planet.GetAirRaw(X + 3, Z));
			Assert.Equal(33, planet.GetAirRaw(X + 5, Z));
			// Moved onto X + 1, whose air holds nothing to harvest, 'l' only sets the warning.
			GameState.bodyPosX++;
			game.Press('l');
			Assert.Equal(ProgramState.language.GetText("warnHarvest"), ProgramState.warning);
		}

		[Fact]
		public void SpaceBeamsItemsUpAndVBeamsTheTrackedCargoDown()
		{
			Land();
			// Space beams up the item 40 and clears its tile to 15; on ground 101 it beams up two
			// of tile 96 and leaves ground 100. 'v' then puts the tracked cargo, 40, back down.
			planet.SetAirRaw(X, Z, 40);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(1, InventoryUtil.GetAmount(40));
			Assert.Equal(15, planet.GetAirRaw(X, Z));
			planet.SetGroundRaw(X, Z, 101);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(2, InventoryUtil.GetAmount(96));
			Assert.Equal(100, planet.GetGroundRaw(X, Z));
			GameState.trackCargo = 40;
			game.Press('v');
			Assert.Equal(40, planet.GetAirRaw(X, Z));
			Assert.Equal(0, InventoryUtil.GetAmount(40));
		}

		[Fact]
		public void CargoBaysStackFillUpAndFree()
		{
			Land();
			// Two each of tiles 2 to 31 fill all thirty bays, so a new tile (40) does not fit
			// while more of a held tile (2) still does, and Give of 40 adds nothing.
			for (byte tile = 2; tile < 32; tile++)
				InventoryUtil.Give(tile, 2);
			Assert.False(InventoryUtil.CanAdd(40));
			Assert.True(InventoryUtil.CanAdd(2));
			InventoryUtil.Give(40);
			Assert.False(InventoryUtil.Contains(40));
			// Taking both of tile 5 frees its bay. GetBay(0) finds it as bay 3, since tiles 2, 3
			// and 4 hold bays 0 to 2, and tile 40 then goes there; taking 5 when only 3 are held
			// leaves 0.
			InventoryUtil.Take(5, 2);
			Assert.Equal(-1, InventoryUtil.GetBay(5));
			Assert.Equal(3, InventoryUtil.GetBay(0));
			InventoryUtil.Give(40, 3);
			Assert.Equal(3, InventoryUtil.GetBay(40));
			InventoryUtil.Take(40, 5);
			Assert.Equal(0, InventoryUtil.GetAmount(40));
		}

		[Fact]
		public void ASolarPanelPutsPowerOnItsYardWhileThePlayerIsElsewhere()
		{
			Land();
			// Power yard ground (196) on the two tiles to the right of where the solar panel (110)
			// is built.
			planet.SetGroundRaw(X + 1, Z, 196);
			planet.SetGroundRaw(X + 2, Z, 196);
			InventoryUtil.Give(132, 2);
			game.Press('u');
			Choose(110);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(110, planet.GetAirRaw(X, Z));
			// After 1200 the panel is an active tile of system 0, entity 1 at (X, Z). It keeps
			// working after 'o' leaves the body, and 2500 later both yard tiles hold a power unit
			// (127).
			game.FramesFor(1200);
			Assert.Contains(GameState.activeTiles, t => t.SystemIndex == 0 && t.EntityIndex == 1 && t.X == X && t.Z == Z);
			game.Press('o');
			Assert.Equal(100, GameState.zoom);
			game.FramesFor(2500);
			Assert.Equal(127, planet.GetAirRaw(X + 1, Z));
			Assert.Equal(127, planet.GetAirRaw(X + 2, Z));
		}

		[Fact]
		public void MachinesDrawOnConnectedYardsAndPlaceOnTheFreeTilesOfTheirYard()
		{
			Land();
			// Housing yard ground (192) on X-1 and X-2, with life form 97 on X-2 and a power unit
			// 127 right above the machine. A resource reached through the yard is used and
			// replaced with 15; once it is used, none is found.
			planet.SetGroundRaw(X - 1, Z, 192);
			planet.SetGroundRaw(X - 2, Z, 192);
			planet.SetAirRaw(X - 2, Z, 97);
			planet.SetAirRaw(X, Z - 1, 127);
			Assert.True(FloodFillUtil.UseConnectedResource(planet, X, Z, 97, 15));
			Assert.Equal(15, planet.GetAirRaw(X - 2, Z));
			Assert.False(FloodFillUtil.UseConnectedResource(planet, X, Z, 97, 15));
			Assert.True(FloodFillUtil.UseConnectedResource(planet, X, Z, 127, 15));
			planet.SetAirRaw(X, Z + 2, 127); // not next to it, not on a yard
			Assert.False(FloodFillUtil.UseConnectedResource(planet, X, Z, 127, 15));
			// FindLocationToPlace reports the first free yard tile, X + 1, in lastFilledX. With
			// that tile filled and cancelFloodOn pointing at it, the search reaches X + 2 and sets
			// cancelFlood; with both tiles full it reports -1.
			planet.SetGroundRaw(X + 1, Z, 109);
			planet.SetGroundRaw(X + 2, Z, 109);
			FloodFillUtil.FindLocationToPlace(planet, X, Z, 109);
			Assert.Equal(X + 1, GameState.lastFilledX);
			planet.SetAirRaw(X + 1, Z, 5);
			GameState.cancelFlood = false;
			GameState.cancelFloodOnX = X + 1;
			GameState.cancelFloodOnZ = Z;
			FloodFillUtil.FindLocationToPlace(planet, X, Z, 109);
			Assert.Equal(X + 2, GameState.lastFilledX);
			Assert.True(GameState.cancelFlood);
			planet.SetAirRaw(X + 2, Z, 5);
			FloodFillUtil.FindLocationToPlace(planet, X, Z, 109);
			Assert.Equal(-1, GameState.lastFilledX);
		}

		[Fact]
		public void InterfacingWithAStationDocksIntoTheWalkingView()
		{
			Land();
			// The planet is replaced by a station (type 7) with a generated map, and at bodyPosX 0
			// 'i' docks into the walking view (perspective 1) in room 5.
			system.entities[1] = planet = new Entity("Station", 7, 0, 60, 0);
			CosmosGenerator.GenerateBarrenPlanetMap(planet, true, false, 0, 0, false);
			GameState.bodyPosX = GameState.bodyCamPosX = 0;
			game.Press('i');
			Assert.Equal(1, GameState.perspective);
			Assert.Equal(5, GameState.room);
		}

		[Fact]
		public void BuildingThePatternOfASuperStructureMakesIt()
		{
			Land();
			// Builds a 3 by 3 block from (X-2, Z-1) to (X, Z+1), with 113 at the centre (X-1, Z),
			// 108 everywhere else, and a gap at (X, Z) under the ship. Building the last 108 in
			// the gap completes the pattern, which becomes 214 at the centre and 218 at the gap.
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					if (i != 2 || j != 1)
						planet.SetAirRaw(X - 2 + i, Z - 1 + j, (byte) (i == 1 && j == 1 ? 113 : 108));
			InventoryUtil.Give(128, 3);
			InventoryUtil.Give(131, 1);
			game.Press('u');
			Choose(108);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(214, planet.GetAirRaw(X - 1, Z));
			Assert.Equal(218, planet.GetAirRaw(X, Z));
		}

		[Fact]
		public void NPlacesASignWithTypedTextAndRemovesIt()
		{
			Land();
			// An existing sign elsewhere makes the new one the second (index 1); a second 'n' on
			// the same spot removes it and leaves that slot null.
			CosmosUtil.AddSign("Elsewhere", 0, 0, X, Z);
			game.Press('n');
			Assert.True(ProgramState.typing);
			game.Press('H');
			game.Press('i');
			game.Press(ConsoleKey.Enter);
			Assert.False(ProgramState.typing);
			Assert.Equal(2, GameState.signCount);
			Assert.Equal("Hi", GameState.signs[1].text);
			Assert.Contains("Hi", GameDriver.Screen());
			game.Press('n');
			Assert.Equal(1, GameState.signCount);
			Assert.Null(GameState.signs[1]);
		}

		[Fact]
		public void APetroopPumpSellsPetroopToAWellRatedBody()
		{
			Land();
			// Space on a petroop pump (126) opens interface 4 instead of beaming the pump up.
			// Selling needs high enough ratings; with tourism 128 and science 100 one petroop
			// costs 200 of the 1000 chits.
			planet.SetAirRaw(X, Z, 126);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(4, GameState.userInterface);
			Assert.Equal(126, planet.GetAirRaw(X, Z)); // not beamed up
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(0, GameState.petroop); // ratings too low
			planet.ratingTourism = 128;
			planet.ratingScience = 100;
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(1, GameState.petroop);
			Assert.Equal(800, GameState.chits);
			game.Press('l');
			Assert.Equal(0, GameState.userInterface);
		}

		[Fact]
		public void ATerraformerChangesThePlanetsKind()
		{
			Land();
			// A terraformer (215) opens interface 1. Right steps the subtype from 0 to 1, and two
			// Lefts go to 0 and then wrap to 3.
			planet.SetAirRaw(X, Z, 215);
			game.Press('i');
			Assert.Equal(1, GameState.userInterface);
			game.Press(ConsoleKey.RightArrow);
			Assert.Equal(1, planet.subType);
			game.Press(ConsoleKey.LeftArrow);
			game.Press(ConsoleKey.LeftArrow);
			Assert.Equal(3, planet.subType);
			game.Press(ConsoleKey.Escape);
			Assert.Equal(0, GameState.userInterface);
			// the system view draws the body as its kind looks (in parking orbit the ship hovers above it)
			GameState.parkingOrbit = true;
			game.Press('o');
			// The system view draws the body at its x times 0.3 and z times 0.15 from the middle
			// of the screen; its cell stays 'O' but takes a different colour for subtype 0 than
			// for the terraformed one.
			int x = ProgramState.midScreenX + (int) Math.Round(planet.x * 0.3), y = ProgramState.midScreenY + (int) Math.Round(planet.z * 0.15);
			GameDriver.Screen();
			short terraformed = Graphics2D.screen[x, y].ForeColour;
			planet.subType = 0;
			GameDriver.Screen();
			Assert.Equal('O', Graphics2D.screen[x, y].Character);
			Assert.NotEqual(terraformed, Graphics2D.screen[x, y].ForeColour);
		}

		[Fact]
		public void AnEnergyFunnelChargesThroughItsCutsceneAimsAndPurges()
		{
			Land();
			// An energy funnel (216) opens interface 2. 'f' does nothing while science is low; at
			// 250 it starts cutscene 2 in mode 6 and sets the system's type to 17, and Escape ends
			// the cutscene with the funnel now 217.
			planet.SetAirRaw(X, Z, 216);
			game.Press('i');
			Assert.Equal(2, GameState.userInterface);
			game.Press('f');
			Assert.Equal(5, ProgramState.mode); // science too low
			planet.ratingScience = 250;
			game.Press('f');
			Assert.Equal(6, ProgramState.mode);
			Assert.Equal(2, GameState.cutsceneIndex);
			Assert.Equal(17, system.type);
			Assert.Contains(ProgramState.language.GetText("cutscene2Slide0"), GameDriver.Screen());
			game.Press(ConsoleKey.Escape);
			Assert.Equal(5, ProgramState.mode);
			Assert.Equal(217, planet.GetAirRaw(X, Z));
			Assert.False(GameState.energyFunnelZoomedIn);
			game.Press('i');
			Assert.True(GameState.energyFunnelZoomedIn);
			game.Press('p');
			Assert.Equal(ProgramState.language.GetText("energyFunnelSelf"), ProgramState.warning);
			// Up aims at entity 0 after 'p' refused to aim at the planet itself. With the target
			// null 'p' leaves the funnel as it is; with the target back it becomes a debris field,
			// the funnel returns to 216 and the planet's science drops to 0.
			game.Press(ConsoleKey.UpArrow);
			Assert.Equal(0, GameState.energyFunnelAimEntity);
			Entity home = system.entities[0];
			system.entities[0] = null; // a target already destroyed
			game.Press('p');
			Assert.Equal(217, planet.GetAirRaw(X, Z));
			system.entities[0] = home;
			game.Press('p');
			Assert.Equal(ProgramState.language.GetText("debrisField"), system.entities[0].name);
			Assert.Equal(216, planet.GetAirRaw(X, Z));
			Assert.Equal(0, planet.ratingScience);
		}

		[Fact]
		public void AShipFactoryInstallsAnAddonFromTheCargo()
		{
			Land();
			// A ship factory (214) with production 250 and six empty addon slots; the addon in the
			// cargo is tile 145, chosen as item 1 of the factory's menu, and installing it fills a
			// slot with 1.
			planet.SetAirRaw(X, Z, 214);
			planet.ratingProduction = 250;
			GameState.addons = new byte[6];
			InventoryUtil.Give(145);
			game.Press('i');
			Assert.Equal(3, GameState.userInterface);
			game.Press(ConsoleKey.DownArrow);
			Assert.Equal(1, GameState.menuChoice);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Contains((byte) 1, GameState.addons);
			Assert.Equal(0, InventoryUtil.GetAmount(145));
			game.Press(ConsoleKey.Spacebar, ' '); // none left in the cargo: the warning must not say it was bought
			Assert.Equal(ProgramState.language.GetText("purchaseAddon"), ProgramState.warning);
			Assert.DoesNotContain("bought", ProgramState.warning);
			game.Press('l');
			Assert.Equal(0, GameState.userInterface);
		}

		[Fact]
		public void AShipFactoryCommissionsAShipForChitsAndAPilotWhoLeaves()
		{
			Land();
			planet.SetAirRaw(X, Z, 214);
			planet.ratingProduction = 250;
			// Berth 1 holds a member of species 2 at position 2. Commissioning takes BASIC_COST
			// chits, leaving 5, and empties that berth.
			GameState.crew[1, 0] = 2;
			GameState.crew[1, 1] = 2;
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(3, GameState.userInterface);
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(0, GameState.shipCount); // not enough chits
			Assert.Equal(ProgramState.language.GetText("noFunds"), ProgramState.warning);
			GameState.chits = Constant.BASIC_COST + 5;
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Equal(1, GameState.shipCount);
			Assert.Equal(5, GameState.chits);
			Assert.Equal(0, GameState.crew[1, 0]);
		}

		[Fact]
		public void TheDeviceOnADarkPlanetPlaysItsCutsceneAndLightsTheStar()
		{
			Land(1);
			system.type = 1;
			GameState.bodyPosX = GameState.bodyCamPosX = 0;
			GameState.bodyPosZ = GameState.bodyCamPosZ = 0;
			// Interfacing with the device (211) at (32, 16) plays cutscene 1, clears its tile to
			// air 0, puts one of tile 238 in the cargo and raises the system's type from 1 to 2.
			planet.SetAirRaw(32, 16, 211);
			game.Press('i');
			Assert.Equal(6, ProgramState.mode);
			Assert.Equal(1, GameState.cutsceneIndex);
			Assert.Equal(0, planet.GetAirRaw(32, 16));
			Assert.Equal(1, InventoryUtil.GetAmount(238));
			Assert.Equal(2, system.type);
			// Each Space moves to the next of the SLIDES slides, checking each slide's text on the
			// screen, and after the last one the game is back in mode 5.
			for (int i = 0; i < CutsceneProcessor.SLIDES; i++)
			{
				Assert.Contains(ProgramState.language.GetText("cutscene1Slide" + i), GameDriver.Screen());
				game.Press(ConsoleKey.Spacebar, ' ');
			}
			Assert.Equal(5, ProgramState.mode);
		}
	}
}
