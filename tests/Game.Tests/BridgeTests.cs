/*
 * Drives the bridge panels and the fleet through BridgeProcessor and ShipUtil. The constructor
 * builds a two-system cosmos in the shared static GameState and ProgramState. Each test then sets
 * the panel or crew it needs, presses keys through the local Press or the driver's full frames,
 * and asserts on GameState fields, chat lines, warnings and the drawn screen. Because all of this
 * state is static, the constructor sets every field the tests read, and Dispose empties the fleet
 * afterwards. Crew positions decide who can answer an action, so Hire must run before the key it
 * enables.
 */
using System;
using System.Collections.Generic;
using Game;
using Xunit;

namespace Game.Tests
{
	/* The bridge (room 13): a small cosmos built through the game's classes, keys through Input into BridgeProcessor.Process()
	 */
	public class BridgeTests : IDisposable
	{
		/// <summary>
		/// Field initialisers run before the constructor body, so the GameDriver's own reset
		/// happens first and cannot overwrite the cosmos set up below.
		/// </summary>
		private readonly GameDriver game = new GameDriver();
		private readonly BridgeProcessor bridge;
		private readonly Game.System home, vega;

		public BridgeTests()
		{
			// Sol sits at cosmos 5,5 and Vega at 9,5. AddShip's x of 5 or 9 puts a ship at one or
			// the other, which decides whether it counts as a ship here.
			home = new Game.System("Sol", 0, 0, 5, 5);
			vega = new Game.System("Vega", 0, 0, 9, 5);
			// Terra in slot 0 is where the ship is, since inEntity is 0 below. The ramming and
			// hunger tests switch to the Guttelus in slot 1 by setting inEntity to 1.
			home.entities = new[] { new Entity("Terra", EntityType.PlanetType, 0, 10, 0), new Entity("Gut", EntityType.GuttelusType, 0, 20, 0, true, 0, 2, 0) };
			GameState.systems = new[] { home, vega };
			GameState.systemCount = 2;
			GameState.inSystem = 0;
			GameState.inEntity = 0;
			// Zoom, perspective 1 and room 13 put the player on the bridge from the start, so the
			// local Press can call BridgeProcessor directly without passing through the system
			// view.
			GameState.zoom = Constant.HALF_MILE;
			GameState.perspective = 1;
			GameState.room = 13;
			GameState.cosmosPosX = 5;
			GameState.cosmosPosZ = 5;
			// Each crew row is a slot, with column 0 the species and column 1 the position. The
			// position is what lets a member answer an action, as Hire shows with 8, 9 and 2.
			GameState.crew = new byte[6, 2];
			GameState.crew[0, 0] = CrewSpecies.Iskelbian;
			GameState.crew[0, 1] = 1; // the captain
			// A true component reads as damaged: the stats test shows Damaged for index 2, ramming
			// sets one, and a true SHIP_HAILER stops hailing.
			GameState.shipComponents = new bool[4];
			GameState.addons = new byte[6];
			GameState.inventory = new short[30, 2];
			GameState.ships = new Ship[8];
			GameState.shipCount = 0;
			GameState.bounties = new List<int>();
			// The panel starts at the view, the first of the three that t cycles through.
			GameState.bridgeInterface = Constant.VIEW_INTERFACE;
			GameState.destructionSystemOn = GameState.shields = GameState.transmissionsOpen = false;
			GameState.destructionCountdown = GameState.destructionCode = 0;
			// With bodyAvailable false, ram answers nothing, so it starts true and only the
			// ram-and-grab test turns it off.
			GameState.bodyAvailable = true;
			GameState.lastFutonJoke = 0;
			GameState.chits = 0;
			GameState.storyPoint = 0;
			GameState.selectedShip = GameState.selectedOrder = 0;
			GameState.bridgeChatLeft = GameState.bridgeChatRight = null;
			// transmissions is a shared list, so it is cleared rather than replaced. The hailing
			// tests read its current entry.
			GameState.transmissions.Clear();
			// Mode 5 is the running game; the destruction tests expect 4 once the ship is lost.
			ProgramState.mode = 5;
			ProgramState.typing = ProgramState.uiAnimation = false;
			ProgramState.warning = ProgramState.message = null;
			Sdars.Reset();
			// The processor reads the driver's own Input, which is the queue Press pushes onto.
			bridge = new BridgeProcessor(game.input, new Beeper());
		}

		// The fleet is left empty for the tests that come after
		public void Dispose()
		{
			GameState.ships = new Ship[0];
			GameState.shipCount = 0;
			GameState.destructionSystemOn = false;
		}

		// One frame with one key, as Processor runs it: the key becomes a flag, the bridge runs, the flags clear
		private void Press(char c, ConsoleKey key = 0, bool ctrl = false)
		{
			// Only lowercase letters map by default: 'd' - 'a' is 3, giving ConsoleKey.D. Arrows
			// and other keys pass key, with '\0' as the character.
			if (key == 0)
				key = ConsoleKey.A + (c - 'a');
			game.input.Push(new ConsoleKeyInfo(c, key, false, false, ctrl));
			game.input.Reset();
			// The key lock is cleared before each run so every Press is taken, whatever the
			// previous run left locked.
			ProgramState.keyLock = false;
			bridge.Process();
			game.input.Reset();
		}

		private void Hire(int slot, byte position)
		{
			GameState.crew[slot, 0] = CrewSpecies.Iskelbian;
			GameState.crew[slot, 1] = position;
		}

		private Ship AddShip(string name, byte faction, int x = 5)
		{
			// Species is fixed at 2 for every ship. x defaults to 5, Sol's position, and 9 puts
			// the ship at Vega.
			var ship = new Ship { name = name, faction = faction, species = 2, cosmosX = x, cosmosZ = 5 };
			// Post-increment stores at the current count and then raises it; the array holds 8, so
			// at most 8 ships fit.
			GameState.ships[GameState.shipCount++] = ship;
			return ship;
		}

		[Fact]
		public void BInTheSystemViewOpensTheBridgeWithTheShipsHere()
		{
			// This test runs through the driver's full frames rather than the local Press, so it
			// starts from the system view: perspective 0 and zoom 100.
			AddShip("Alpha", FactionType.Neutral);
			GameState.perspective = GameState.lastPerspective = 0;
			GameState.zoom = GameState.targetZoom = 100;
			GameState.zoomReal = 100;
			ProgramState.transitionCinematicsMode = 0;
			// Two frames let Processor take in the state above before the first key.
			game.Frames(2);
			game.Press('b');
			Assert.Equal(1, GameState.perspective);
			Assert.Equal(13, GameState.room);
			// Two t presses go from the view panel to the order panel, where the ship here is
			// listed and selected.
			game.Press('t');
			game.Press('t');
			Assert.Equal(Constant.ORDER_INTERFACE, GameState.bridgeInterface);
			Assert.Contains("► Alpha (Neutral)", GameDriver.Screen());
			// v leaves the bridge, back to perspective 0.
			game.Press('v');
			Assert.Equal(0, GameState.perspective);
		}

		[Fact]
		public void TCyclesThePanelsAndTheViewShowsEach()
		{
			// The view panel is the starting one and shows the ship's stats. Each t moves on, and
			// the third returns to the view.
			Assert.Contains("Ship stats", GameDriver.Screen());
			Press('t');
			Assert.Equal(Constant.ACTIONS_INTERFACE, GameState.bridgeInterface);
			Assert.Contains("Self-destruct", GameDriver.Screen());
			Press('t');
			Assert.Equal(Constant.ORDER_INTERFACE, GameState.bridgeInterface);
			Assert.Contains("Local ships", GameDriver.Screen());
			Press('t');
			Assert.Equal(Constant.VIEW_INTERFACE, GameState.bridgeInterface);
		}

		[Fact]
		public void StatsShowTheShipsState()
		{
			// Each value set here is checked in the drawn stats, with the location taken from Sol
			// and from Terra at inEntity 0.
			GameState.petroop = 7;
			GameState.maxPetroop = 10;
			GameState.chits = 1234;
			GameState.shipComponents[2] = true;
			AttributeUtil.Add(GameState.addons, (byte) Addon.BeamMeUpScotty);
			string screen = GameDriver.Screen();
			Assert.Contains("Petroop: 7/10", screen);
			Assert.Contains("Chits: 1234", screen);
			Assert.Contains("Damaged", screen);
			Assert.Contains(ProgramState.language.GetTileName(145), screen);
			Assert.Contains(CrewUtil.GetName(CrewSpecies.Iskelbian, 1), screen);
			Assert.Contains("At Terra, Sol system", screen);
		}

		[Fact]
		public void ScanFireAndJamAreAnsweredByTheCrewMemberWhoCan()
		{
			// The panel is set directly instead of pressing t. Only the captain is hired, so the
			// scan answer comes from slot 0.
			GameState.bridgeInterface = Constant.ACTIONS_INTERFACE;
			Press('n');
			Assert.Equal("Scan: a planet", GameState.bridgeChatLeft);
			Assert.Equal(0, GameState.bridgeChatLeftCrew);
			Press('f');
			Assert.Equal("Futons fired", GameState.bridgeChatRight);
			// A second fire answers differently from the first, so the two presses must stay in
			// this order.
			Press('f');
			Assert.Equal("No futons fired", GameState.bridgeChatRight);
			Hire(1, 9); // jams and scans
			// Now slot 1 answers the jam, on the left chat with its crew index and on the screen.
			Press('j');
			Assert.Equal("It is too large to jam", GameState.bridgeChatLeft);
			Assert.Equal(1, GameState.bridgeChatLeftCrew);
			Assert.Contains("It is too large to jam", GameDriver.Screen());
		}

		[Fact]
		public void AnActionNoCrewMemberCanDoSaysWhy()
		{
			GameState.bridgeInterface = Constant.ACTIONS_INTERFACE;
			// No slot holds a position that can jam, so a warning is set and no chat line appears.
			Press('j');
			Assert.Equal(ProgramState.language.GetText("noCrewForAction"), ProgramState.warning);
			Assert.Null(GameState.bridgeChatLeft);
		}

		[Fact]
		public void ZapDestroysMaterialsAndRammingAGuttelusKnocksOffItsTailAndDamagesTheShip()
		{
			// Position 8 is the one hired for zap, ram and grab in these tests.
			Hire(1, 8);
			GameState.bridgeInterface = Constant.ACTIONS_INTERFACE;
			// Terra's slot is replaced with ore, which zap removes by setting the slot to null.
			home.entities[0] = new Entity("Ore", EntityType.OreType, 0, 10, 0);
			Press('z');
			Assert.Null(home.entities[0]);
			Assert.Equal("Zapped to pieces", GameState.bridgeChatRight);
			// Switching to slot 1 makes the Guttelus the rammed body. The test expects its varA to
			// turn false, ram lines to be drawn and at least one component to be damaged.
			GameState.inEntity = 1;
			Press('p');
			Assert.False(home.entities[1].varA);
			Assert.True(GameState.drawRamLines);
			Assert.Contains(true, GameState.shipComponents);
		}

		[Fact]
		public void RamZapAndGrabWaitForTheBodyAndGrabForTheGrabber()
		{
			Hire(1, 8);
			GameState.bridgeInterface = Constant.ACTIONS_INTERFACE;
			// With no body available the ram gives no chat line; it is made available again before
			// grabbing.
			GameState.bodyAvailable = false;
			Press('p');
			Assert.Null(GameState.bridgeChatRight);
			GameState.bodyAvailable = true;
			home.entities[0] = new Entity("Ore", EntityType.OreType, 0, 10, 0);
			// Without the BeamMeUpScotty addon the grab leaves the ore; after adding it, the same
			// key removes it.
			Press('g');
			Assert.NotNull(home.entities[0]);
			AttributeUtil.Add(GameState.addons, (byte) Addon.BeamMeUpScotty);
			Press('g');
			Assert.Null(home.entities[0]);
		}

		[Fact]
		public void ShieldsOrbitAndDampenersToggle()
		{
			Hire(1, 2); // a pilot: gravity and inertia controls
			GameState.bridgeInterface = Constant.ACTIONS_INTERFACE;
			// Orbit and dampeners are not set by the constructor, so their starting values are
			// captured and each is expected to flip once.
			bool orbit = GameState.parkingOrbit, dampeners = GameState.dampeners;
			Press('h');
			Press('k');
			Press('e');
			Assert.True(GameState.shields);
			Assert.NotEqual(orbit, GameState.parkingOrbit);
			Assert.NotEqual(dampeners, GameState.dampeners);
		}

		[Fact]
		public void LocalShipsListTheShipsHereAndTheFleetAndChooseWithArrowsAndSearch()
		{
			// Far is neutral at Vega and left out. Mine is also at Vega but belongs to the player,
			// so the local list holds Alpha (here) and Mine (fleet).
			AddShip("Far", FactionType.Neutral, 9);
			AddShip("Alpha", FactionType.Neutral);
			// The order's first element, 1, matches Vega's system index, and once selected it
			// shows as Go to Vega.
			AddShip("Mine", FactionType.Mine, 9).orders.Add(new[] { 1, -1, 0, 0, 0 });
			GameState.bridgeInterface = Constant.ACTIONS_INTERFACE;
			Press('t');
			Assert.Equal(new[] { "Alpha", "Mine" }, GameState.transientSystemShips.ConvertAll(s => s.name));
			// With two ships, Down goes from 0 to 1, Down again wraps to 0, and Up wraps back to
			// 1.
			Press('\0', ConsoleKey.DownArrow);
			Assert.Equal(1, GameState.selectedShip);
			Press('\0', ConsoleKey.DownArrow);
			Assert.Equal(0, GameState.selectedShip);
			Press('\0', ConsoleKey.UpArrow);
			Assert.Equal(1, GameState.selectedShip);
			// Ctrl with Down moves through the selected ship's orders instead, landing on its only
			// order, 0.
			Press('\0', ConsoleKey.DownArrow, true);
			Assert.Equal(0, GameState.selectedOrder);
			Assert.Contains("Go to Vega", GameDriver.Screen());
			// e starts a typed search for a ship.
			Press('e');
			Assert.True(GameState.searchingForShip);
			Assert.True(ProgramState.typing);
		}

		[Fact]
		public void OwnShipsTakeOrdersAndProcessShipsCarriesThemOut()
		{
			Ship ship = AddShip("Scout", FactionType.Mine, 9);
			GameState.bridgeInterface = Constant.ORDER_INTERFACE;
			// ResetBridge is called because the order panel is set directly rather than reached
			// with t.
			ShipUtil.ResetBridge();
			// n gives a navigation order to system 0 at the player's tile, and c then flips it
			// between evade and navigation.
			Press('n');
			Assert.Equal(new[] { 0, 0, GameState.transientPlayerTileX, GameState.transientPlayerTileZ, Constant.NAVIGATION_ORDER }, ship.orders[0]);
			Press('c');
			Assert.Equal(Constant.EVADE_ORDER, ship.orders[0][4]);
			Press('c');
			Assert.Equal(Constant.NAVIGATION_ORDER, ship.orders[0][4]);
			Press('m');
			Assert.True(ship.warnings);
			Press('a');
			Assert.True(ship.active);
			// Five calls move the ship from x 9 to Sol at 5, after which the arrival message names
			// the ship and the system.
			for (int i = 0; i < 5; i++)
				ShipUtil.ProcessShips();
			Assert.Equal(5, ship.cosmosX);
			Assert.Equal(ProgramState.language.GetText("shipReached", "Scout", "Sol"), ProgramState.message);
			// d clears the orders; the last c checks that a change with no orders runs without
			// failing.
			Press('d');
			Assert.False(ship.HasOrders());
			Press('c'); // no orders: nothing to change
		}

		[Fact]
		public void AnEvadeOrderHoldsBackFromPirates()
		{
			Ship ship = AddShip("Scout", FactionType.Mine, 9);
			ship.active = true;
			// The ship is active with an evade order and a pirate sits at Sol, so one ProcessShips
			// leaves it at 9.
			ship.orders.Add(new[] { 0, 0, 0, 0, Constant.EVADE_ORDER });
			AddShip("Blackbeard", FactionType.Pirate);
			ShipUtil.ProcessShips();
			Assert.Equal(9, ship.cosmosX);
			// Inactive with a navigation order, it stays at 9 as well.
			ship.active = false;
			ship.orders[0][4] = Constant.NAVIGATION_ORDER;
			ShipUtil.ProcessShips();
			Assert.Equal(9, ship.cosmosX);
		}

		[Fact]
		public void HailingAShipGivesATipAndBuyingItMakesItYours()
		{
			// Four ships at Vega come first so the Trader is the fifth, the position the comment
			// below ties to the Guttelus tip.
			for (int i = 0; i < 4; i++)
				AddShip("Far", FactionType.Neutral, 9);
			Ship ship = AddShip("Trader", FactionType.Neutral); // fifth: its tip is about the Guttelus
			GameState.bridgeInterface = Constant.ORDER_INTERFACE;
			ShipUtil.ResetBridge();
			Press('h');
			Assert.Equal(ProgramState.language.GetText("pilotTransmissionGuttelus", "Trader"), TransmissionUtil.GetCurrent().text);
			Assert.Equal("Hailing", GameState.bridgeChatLeft);
			// u buys the selected ship. With no chits it warns; with exactly BASIC_COST it changes
			// the faction to Mine and leaves 0 chits.
			Press('u');
			Assert.Equal(ProgramState.language.GetText("noFunds"), ProgramState.warning);
			GameState.chits = Constant.BASIC_COST;
			Press('u');
			Assert.Equal(FactionType.Mine, ship.faction);
			Assert.Equal(0, GameState.chits);
		}

		[Fact]
		public void HailingAPirateGivesTheStoryClueOrTheBountyToken()
		{
			Ship pirate = AddShip("Blackbeard", FactionType.Pirate);
			// At story point 6, hailing a pirate moves the story on to 7.
			GameState.storyPoint = 6;
			GameState.bridgeInterface = Constant.ORDER_INTERFACE;
			ShipUtil.ResetBridge();
			Press('h');
			Assert.Equal(7, GameState.storyPoint);
			// Once the pirate's transientIndex is listed as a bounty, a hail gives the bounty
			// token, marks the ship Bounty and empties the list.
			GameState.bounties.Add(pirate.transientIndex);
			Press('h');
			Assert.True(InventoryUtil.Contains(Constant.BOUNTY_COMPLETE_TOKEN));
			Assert.Equal(FactionType.Bounty, pirate.faction);
			Assert.Empty(GameState.bounties);
		}

		[Fact]
		public void HailAndBuyWaitForTheCommunications()
		{
			AddShip("Trader", FactionType.Neutral);
			// A true hailer component stops the hail, so no chat line appears.
			GameState.shipComponents[Constant.SHIP_HAILER] = true;
			GameState.bridgeInterface = Constant.ORDER_INTERFACE;
			ShipUtil.ResetBridge();
			Press('h');
			Assert.Null(GameState.bridgeChatLeft);
		}

		[Fact]
		public void SelfDestructArmsCountsDownStopsAndEndsTheGame()
		{
			GameState.bridgeInterface = Constant.ACTIONS_INTERFACE;
			// d arms the system and the screen asks for the code. Typing the four letters starts
			// the countdown at its initial value.
			Press('d');
			Assert.True(GameState.destructionSystemOn);
			Assert.Contains("type D-E-A-D", GameDriver.Screen());
			foreach (char c in "dead")
				Press(c);
			Assert.Equal(Constant.INITIAL_SELF_DESTRUCT_COUNTDOWN, GameState.destructionCountdown);
			// Each call takes one off the countdown, and the new value appears on screen.
			ShipUtil.ProcessSelfDestructCountdown(new Beeper());
			Assert.Equal(Constant.INITIAL_SELF_DESTRUCT_COUNTDOWN - 1, GameState.destructionCountdown);
			Assert.Contains((Constant.INITIAL_SELF_DESTRUCT_COUNTDOWN - 1).ToString(), GameDriver.Screen());
			// o stops it and sets the countdown back to 0.
			Press('o');
			Assert.False(GameState.destructionSystemOn);
			Assert.Equal(0, GameState.destructionCountdown);
			Press('d');
			foreach (char c in "dead")
				Press(c);
			// Re-armed with one left, the next call ends the game: mode 4 and the first destroyed
			// warning.
			GameState.destructionCountdown = 1;
			ShipUtil.ProcessSelfDestructCountdown(new Beeper());
			Assert.Equal(4, ProgramState.mode);
			Assert.Equal(ProgramState.language.GetText("shipDestroyed1"), ProgramState.warning);
		}

		[Fact]
		public void LeavingIsRefusedWhileTheSelfDestructRuns()
		{
			// With the system on, l and v both fail: room and perspective stay on the bridge and a
			// message says why.
			GameState.destructionSystemOn = true;
			Press('l');
			Press('v');
			Assert.Equal(13, GameState.room);
			Assert.Equal(1, GameState.perspective);
			Assert.Equal(ProgramState.language.GetText("cannotLeaveDestructOn"), ProgramState.message);
			GameState.destructionSystemOn = false;
			// Once the system is off, l leaves to room 5.
			Press('l');
			Assert.Equal(5, GameState.room);
		}

		[Fact]
		public void AGuttelusThatIsHungryEatsTheShip()
		{
			Hire(1, 9);
			GameState.inEntity = 1;
			// With varB at 5, scanning the Guttelus with the position-9 crew member ends the game
			// with the third destroyed warning.
			home.entities[1].varB = 5;
			GameState.bridgeInterface = Constant.ACTIONS_INTERFACE;
			Press('n');
			Assert.Equal(4, ProgramState.mode);
			Assert.Equal(ProgramState.language.GetText("shipDestroyed3"), ProgramState.warning);
		}
	}
}
