/*
 * Drives the station's rooms (shops, bar, bank and administration) one key at a time and checks
 * the static GameState and ProgramState afterwards. Most tests call Dock first. Dock rebuilds a
 * one-system cosmos around a single station and resets every field the processors read, and the
 * test then builds the room's processor on the shared driver input and a Beeper. Key pushes one
 * key and runs a single processor call, so each assertion sees the effect of exactly that key. Two
 * tests instead play from the station deck through GameDriver's frames. Dispose clears the static
 * state after each test.
 */
using System;
using System.Collections.Generic;
using Game;
using Xunit;

namespace Game.Tests
{
	/* The station's rooms: shops, bar, bank and administration, driven by keys through their processors
	 */
	public class StationTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance of this class for each test, so each test has its own
		/// driver and beeper; the static state they act on is shared, which is why Dispose resets
		/// it and the assembly runs tests one at a time.
		/// </summary>
		private readonly GameDriver game = new GameDriver();
		private readonly Beeper beeper = new Beeper();
		/// <summary>
		/// Set by Dock and passed to the processors that take the station or system; tests that
		/// play through frames leave them unset.
		/// </summary>
		private System system;
		private Entity station;

		// Docked at a station (type 7) of a one-system cosmos, with an empty hold, no crew but the captain, and no debts
		private void Dock(byte room, byte stationSubType = 0)
		{
			// The station is the system's only entity, so inEntity 0 below points at it; the
			// subtype is passed through so a test can dock at another kind of station
			// (ShopLeavesToTheDeck uses 1).
			system = new System("Testa", 12, 0, 40, 80);
			station = new Entity("Testa Station", 7, stationSubType, 100, 0);
			system.entities = new Entity[] { station };
			GameState.systems = new System[] { system };
			GameState.systemCount = 1;
			GameState.inSystem = 0;
			GameState.inEntity = 0;
			// Thirty bays of two shorts each, all zero; ShopRefusesToBuyWhenTheHoldIsFull fills
			// exactly these thirty.
			GameState.inventory = new short[30, 2];
			// Six berths of (species, position); only berth 0 has a member, so a recruit lands in
			// berth 1, and the crew-full check needs berths 1 to 5 filled.
			GameState.crew = new byte[6, 2];
			GameState.crew[0, 0] = 1;
			GameState.transmissions = new List<Transmission>();
			// Chits, bank balance and fine all start at zero, so every amount asserted later comes
			// from the test itself.
			GameState.chits = GameState.bankChits = GameState.fine = 0;
			// The bank moves money in steps of this size; three Up presses raise it from 1 to 1000
			// in BankDepositsAndWithdrawsWithinWhatThePlayerHas.
			GameState.bankTransactionSize = 1;
			GameState.unlimitedMode = GameState.destructionSystemOn = GameState.doggos = false;
			GameState.conversation = null;
			GameState.conversationCanBeRecruited = false;
			// -1 means no job is taken; the bar's job test reads WORK_TYPES at this index once 'o'
			// has set it.
			GameState.jobIndex = -1;
			GameState.showInfoForTile = -1;
			GameState.menuChoice = 0;
			// Perspective 1 is the walking view inside the station; the unpaid-fine test checks
			// that it drops to 0.
			GameState.perspective = 1;
			GameState.room = room;
			// The room and its stock must agree, because the shop processors act on currentMenu;
			// GetRoomMenu returns null for a room without stock, such as the bank (10).
			GameState.currentMenu = GameUtil.GetRoomMenu(room);
			// Mode 5 is the playing mode; the cutscene tests in SurfaceTests switch to 6 and come
			// back to 5.
			ProgramState.mode = 5;
			ProgramState.warning = ProgramState.message = null;
			ProgramState.typing = ProgramState.uiAnimation = false;
			Sdars.Reset();
		}

		// Leaves no cosmos in the static state for the other tests
		public void Dispose()
		{
			WriteUtil.ResetGameState();
		}

		// One key for one frame of the room's processor
		private void Key(Action process, ConsoleKey key, char character = '\0')
		{
			// The key goes into the input, and the key lock is cleared before the processor runs,
			// so a lock left by an earlier call does not swallow this key.
			game.input.Push(new ConsoleKeyInfo(character, key, false, false, false));
			game.input.Reset();
			ProgramState.keyLock = false;
			process();
			game.input.Reset();
		}

		/// <summary>
		/// Maps a lowercase letter to its ConsoleKey: 'c' gives ConsoleKey.A + 2, which is
		/// ConsoleKey.C, with the letter itself as the key's character.
		/// </summary>
		private void Key(Action process, char letter) => Key(process, ConsoleKey.A + (letter - 'a'), letter);

		/// <summary>
		/// Expected texts are looked up through the loaded language rather than written out, so the
		/// assertions match whatever wording it has.
		/// </summary>
		private static string Text(string key, params object[] args) => ProgramState.language.GetText(key, args);

		private static int Index(byte tile)
		{
			// Position of the tile in the current room's menu, or -1 if the room does not stock
			// it.
			return Array.FindIndex(GameState.currentMenu, item => item.ItemId == tile);
		}

		[Fact]
		public void FromTheStationDeckTheScrapyardAndTheBankOpenAndLeave()
		{
			game.InGame("Station");
			game.OnStation();
			game.Press('i');
			game.Frames(30);
			Assert.Equal((1, 5), (GameState.perspective, GameState.room));
			// Two presses of 'y' reach the scrapyard (room 6), and 'l' goes back to the deck (room
			// 5).
			game.Press('y');
			game.Press('y');
			Assert.Equal(6, GameState.room);
			Assert.Contains(Text("sdarsScrapShop"), GameDriver.Screen());
			game.Press('l');
			Assert.Equal(5, GameState.room);
			int chits = GameState.chits;
			// Two presses of 'k' open the bank (room 10); one Right then moves one chit from the
			// held chits into the bank.
			game.Press('k');
			game.Press('k');
			Assert.Equal(10, GameState.room);
			game.Press(ConsoleKey.RightArrow);
			Assert.Equal((chits - 1, 1), (GameState.chits, GameState.bankChits));
			Assert.Contains(Text("bankBalance", 1), GameDriver.Screen());
		}

		[Fact]
		public void ShopListShowsPricesAndChits()
		{
			Dock(3);
			GameState.chits = 1234;
			// Screen renders the frame as text. The parts shop (room 3) must show its title, its
			// first item's name and buy price, the chits held and the buy hint.
			string screen = GameDriver.Screen();
			Assert.Contains(Text("sdarsPartsShop"), screen);
			Assert.Contains(ProgramState.language.GetTileName(GameState.currentMenu[0].ItemId), screen);
			Assert.Contains(GameState.currentMenu[0].BuyPrice.ToString(), screen);
			Assert.Contains(Text("chitsHeld", 1234), screen);
			Assert.Contains(Text("sdarsBuy"), screen);
		}

		[Fact]
		public void ShopBuysTheChosenItemAndSellsItBack()
		{
			Dock(4);
			ShopProcessor shop = new ShopProcessor(game.input, beeper);
			GameState.chits = 10000;
			// Down moves the choice from 0 to 1, and 'i' then opens the info panel for that item.
			Key(() => shop.Process(station), ConsoleKey.DownArrow);
			Assert.Equal(1, GameState.menuChoice);
			ShopItem item = GameState.currentMenu[1];
			Key(() => shop.Process(station), 'i');
			Assert.Equal(item.ItemId, GameState.showInfoForTile);
			// Enter buys one of the chosen item for BuyPrice and closes the info panel (-1).
			// Backspace sells it back for SellPrice, which EveryShopStocksNamedTiles requires to
			// be below BuyPrice.
			Key(() => shop.Process(station), ConsoleKey.Enter, '\r');
			Assert.Equal(10000 - item.BuyPrice, GameState.chits);
			Assert.Equal(1, InventoryUtil.GetAmount((byte) item.ItemId));
			Assert.Equal(-1, GameState.showInfoForTile);
			Key(() => shop.Process(station), ConsoleKey.Backspace);
			Assert.Equal(10000 - item.BuyPrice + item.SellPrice, GameState.chits);
			Assert.Equal(0, InventoryUtil.GetAmount((byte) item.ItemId));
		}

		[Fact]
		public void ShopChoiceWrapsAroundTheList()
		{
			Dock(3);
			ShopProcessor shop = new ShopProcessor(game.input, beeper);
			// Up from the first item wraps to the last one, and Down from the last wraps back to
			// 0.
			Key(() => shop.Process(station), ConsoleKey.UpArrow);
			Assert.Equal(GameState.currentMenu.Length - 1, GameState.menuChoice);
			Key(() => shop.Process(station), ConsoleKey.DownArrow);
			Assert.Equal(0, GameState.menuChoice);
		}

		[Fact]
		public void ShopRefusesToBuyWithTooFewChits()
		{
			Dock(4);
			ShopProcessor shop = new ShopProcessor(game.input, beeper);
			GameState.chits = 10;
			// Space buys just like Enter; with only 10 chits the purchase must be refused, leaving
			// the chits and the hold untouched and setting the noFunds warning.
			Key(() => shop.Process(station), ConsoleKey.Spacebar, ' ');
			Assert.Equal(10, GameState.chits);
			Assert.Equal(0, InventoryUtil.GetAmount((byte) GameState.currentMenu[0].ItemId));
			Assert.Equal(Text("noFunds"), ProgramState.warning);
		}

		[Fact]
		public void ShopRefusesToBuyWhenTheHoldIsFull()
		{
			Dock(3);
			ShopProcessor shop = new ShopProcessor(game.input, beeper);
			// Giving one each of tiles 1 to 30 fills all thirty bays that Dock made, so a new item
			// has no bay even with 10000 chits.
			for (byte tile = 1; tile <= 30; tile++)
				InventoryUtil.Give(tile);
			GameState.chits = 10000;
			Key(() => shop.Process(station), ConsoleKey.Enter, '\r');
			Assert.Equal(10000, GameState.chits);
			Assert.Equal(Text("cargoFull"), ProgramState.warning);
		}

		[Fact]
		public void ScrapyardBuysJunkButSellsNothing()
		{
			Dock(6);
			ShopProcessor shop = new ShopProcessor(game.input, beeper);
			GameState.chits = 10000;
			// In the scrapyard (room 6), buying fails with notForSale and selling with an empty
			// hold fails with nothingToSell; no chits move either way.
			Key(() => shop.Process(station), ConsoleKey.Enter, '\r');
			Assert.Equal(10000, GameState.chits);
			Assert.Equal(Text("notForSale"), ProgramState.warning);
			Key(() => shop.Process(station), ConsoleKey.Backspace);
			Assert.Equal(10000, GameState.chits);
			Assert.Equal(Text("nothingToSell"), ProgramState.warning);
		}

		[Fact]
		public void ShopDoesNotBuyWhatItDoesNotTrade()
		{
			Dock(4);
			ShopProcessor shop = new ShopProcessor(game.input, beeper);
			// A menu holding only tile 145, which the player also carries; selling it must fail
			// with notBought and leave the tile in the hold.
			GameState.currentMenu = new ShopItem[] { new ShopItem(145, 100, -1) };
			InventoryUtil.Give(145);
			Key(() => shop.Process(station), ConsoleKey.Backspace);
			Assert.Equal(1, InventoryUtil.GetAmount(145));
			Assert.Equal(Text("notBought"), ProgramState.warning);
		}

		[Fact]
		public void EveryShopStocksNamedTiles()
		{
			new GameDriver();
			// These five rooms have stock, while room 10 (the bank) returns null.
			foreach (byte room in new byte[] { 1, 3, 4, 6, 8 })
			{
				ShopItem[] menu = GameUtil.GetRoomMenu(room);
				Assert.NotEmpty(menu);
				foreach (ShopItem item in menu)
				{
					Assert.DoesNotContain("#", ProgramState.language.GetTileName(item.ItemId));
					// A negative price marks a side that is not traded. Each item is traded at
					// least one way, and wherever BuyPrice is not negative, SellPrice is below it.
					Assert.True(item.BuyPrice > 0 || item.SellPrice > 0);
					Assert.True(item.BuyPrice < 0 || item.SellPrice < item.BuyPrice);
				}
			}
			Assert.Null(GameUtil.GetRoomMenu(10));
		}

		[Fact]
		public void ShopLeavesToTheDeck()
		{
			// Room 8 at a station of subtype 1; 'l' returns to the deck (room 5) and resets the
			// menu choice that Down had set to 1.
			Dock(8, 1);
			ShopProcessor shop = new ShopProcessor(game.input, beeper);
			Key(() => shop.Process(station), ConsoleKey.DownArrow);
			Key(() => shop.Process(station), 'l');
			Assert.Equal(5, GameState.room);
			Assert.Equal(0, GameState.menuChoice);
		}

		[Fact]
		public void BarShowsItsListAndSellsAsAShop()
		{
			Dock(1);
			BarProcessor bar = new BarProcessor(game.input, beeper);
			GameState.chits = 1000;
			string screen = GameDriver.Screen();
			Assert.Contains(Text("sdarsBarShop"), screen);
			Assert.Contains(Text("sdarsTalk"), screen);
			ShopItem item = GameState.currentMenu[0];
			// The bar processor takes the system as well as the station; Enter on the bar's first
			// item buys it exactly as in a shop.
			Key(() => bar.Process(system, station), ConsoleKey.Enter, '\r');
			Assert.Equal(1000 - item.BuyPrice, GameState.chits);
			Assert.Equal(1, InventoryUtil.GetAmount((byte) item.ItemId));
		}

		[Fact]
		public void BarTalkLeadsToARecruit()
		{
			Dock(1);
			BarProcessor bar = new BarProcessor(game.input, beeper);
			// 't' starts a conversation, and further presses keep talking until a recruitable
			// candidate turns up; the loop stops after 500 presses, so the test ends even if none
			// appears.
			Key(() => bar.Process(system, station), 't');
			Assert.NotNull(GameState.conversation);
			Assert.Contains(GameState.conversation.text.Split(' ')[0], GameDriver.Screen());
			for (int i = 0; i < 500 && !GameState.conversationCanBeRecruited; i++)
				Key(() => bar.Process(system, station), 't');
			Assert.True(GameState.conversationCanBeRecruited);
			// The recruit's price comes from RECRUIT_ORACOTS at the candidate's position and is
			// paid in tile 18; giving cost + 3 and recruiting with 'e' must leave exactly 3.
			int cost = Constant.RECRUIT_ORACOTS[GameState.conversationRecruitPosition];
			Assert.Contains(Text("barRecruit", cost), GameDriver.Screen());
			byte species = GameState.conversationRecruitSpecies, position = GameState.conversationRecruitPosition;
			InventoryUtil.Give(18, (short) (cost + 3));
			Key(() => bar.Process(system, station), 'e');
			// The recruit fills berth 1, the first free berth after the captain, with its species
			// and position, and the conversation ends.
			Assert.Equal(species, GameState.crew[1, 0]);
			Assert.Equal(position, GameState.crew[1, 1]);
			Assert.Equal(3, InventoryUtil.GetAmount(18));
			Assert.Null(GameState.conversation);
		}

		[Fact]
		public void RecruitWaitsForEnoughOracotsAndAFreeBerth()
		{
			Dock(1);
			BarProcessor bar = new BarProcessor(game.input, beeper);
			// A recruitable conversation set up by hand, for species 3 at position 10, while the
			// hold has no oracots.
			GameState.conversation = new Transmission(8, -1, -1, -1, -1, "recruit");
			GameState.conversationCanBeRecruited = true;
			GameState.conversationRecruitSpecies = 3;
			GameState.conversationRecruitPosition = 10;
			Key(() => bar.Process(system, station), 'e');
			Assert.Equal(Text("warnOracots"), ProgramState.warning);
			Assert.NotNull(GameState.conversation);
			// Filling berths 1 to 5 leaves no berth free. The crew-full refusal takes no oracots
			// but ends the conversation, whereas the oracot refusal above kept it open.
			for (int i = 1; i < 6; i++)
				GameState.crew[i, 0] = 2;
			InventoryUtil.Give(18, 20);
			Key(() => bar.Process(system, station), 'e');
			Assert.Equal(Text("warnCrewFull"), ProgramState.warning);
			Assert.Equal(20, InventoryUtil.GetAmount(18));
			Assert.Null(GameState.conversation);
		}

		[Fact]
		public void BarJobIsTakenAndHandedInForItsReward()
		{
			Dock(1);
			BarProcessor bar = new BarProcessor(game.input, beeper);
			// 'o' offers a job: jobIndex picks an entry of WORK_TYPES, and that entry's reward
			// appears in the conversation text.
			Key(() => bar.Process(system, station), 'o');
			WorkOrder work = Constant.WORK_TYPES[GameState.jobIndex];
			Assert.Contains(work.Reward.ToString(), GameState.conversation.text);
			Assert.Contains(Text("barHandIn", work.Quantity, ProgramState.language.GetTileName(work.Resource)), GameDriver.Screen());
			// Handing in with an empty hold fails. With Quantity + 1 of the resource it pays
			// Reward, takes Quantity so that 1 is left, raises the station's varC to 1 and clears
			// the job.
			Key(() => bar.Process(system, station), 'h');
			Assert.Equal(Text("cannotHandIn"), ProgramState.warning);
			Assert.Equal(0, GameState.chits);
			InventoryUtil.Give(work.Resource, (short) (work.Quantity + 1));
			Key(() => bar.Process(system, station), 'h');
			Assert.Equal(work.Reward, GameState.chits);
			Assert.Equal(1, InventoryUtil.GetAmount(work.Resource));
			Assert.Equal(1, station.varC);
			Assert.Equal(-1, GameState.jobIndex);
			Assert.Null(GameState.conversation);
			// A second offer must be a different work order, and talking afterwards drops it back
			// to -1.
			Key(() => bar.Process(system, station), 'o');
			Assert.NotEqual(work, Constant.WORK_TYPES[GameState.jobIndex]);
			Key(() => bar.Process(system, station), 't');
			Assert.Equal(-1, GameState.jobIndex);
		}

		[Fact]
		public void BarOpensItsGamesAndLeaves()
		{
			Dock(1);
			BarProcessor bar = new BarProcessor(game.input, beeper);
			// 'p' opens room 9 and 'a' opens room 7. The room is set back to 1 between presses,
			// and inSystem again before 'a'; 'l' leaves to the deck.
			Key(() => bar.Process(system, station), 'p');
			Assert.Equal(9, GameState.room);
			GameState.room = 1;
			GameState.inSystem = 0;
			Key(() => bar.Process(system, station), 'a');
			Assert.Equal(7, GameState.room);
			GameState.room = 1;
			Key(() => bar.Process(system, station), 'l');
			Assert.Equal(5, GameState.room);
		}

		[Fact]
		public void BankDepositsAndWithdrawsWithinWhatThePlayerHas()
		{
			Dock(10);
			BankProcessor bank = new BankProcessor(game.input, beeper);
			GameState.chits = 2500;
			// Each Up multiplies the transaction size by ten: 1, 10, 100, 1000.
			Key(bank.Process, ConsoleKey.UpArrow);
			Key(bank.Process, ConsoleKey.UpArrow);
			Key(bank.Process, ConsoleKey.UpArrow);
			Assert.Equal(1000, GameState.bankTransactionSize);
			// Three deposits of 1000 with 2500 held move 1000, 1000 and then the remaining 500, so
			// a deposit never takes more than the chits held.
			Key(bank.Process, ConsoleKey.RightArrow);
			Key(bank.Process, ConsoleKey.RightArrow);
			Key(bank.Process, ConsoleKey.RightArrow);
			Assert.Equal(0, GameState.chits);
			Assert.Equal(2500, GameState.bankChits);
			string screen = GameDriver.Screen();
			Assert.Contains(Text("bankBalance", 2500), screen);
			Assert.Contains(Text("bankAmount", 1000), screen);
			// Down divides the size back to 100, and Left withdraws 100, leaving 2400 in the bank.
			Key(bank.Process, ConsoleKey.DownArrow);
			Key(bank.Process, ConsoleKey.LeftArrow);
			Assert.Equal(100, GameState.chits);
			Assert.Equal(2400, GameState.bankChits);
			Key(bank.Process, 'l');
			Assert.Equal(5, GameState.room);
		}

		[Fact]
		public void FineIsPaidFromChitsThenFromTheBank()
		{
			Dock(12);
			AdministrationProcessor administration = new AdministrationProcessor(game.input, beeper);
			GameState.fine = 1000;
			GameState.chits = 300;
			GameState.bankChits = 5000;
			Assert.Contains(Text("fineDue", 1000), GameDriver.Screen());
			// 'p' pays the 1000 fine: the 300 held chits go first and the other 700 come from the
			// bank (5000 - 700 = 4300), and paying returns the player to the deck.
			Key(administration.Process, 'p');
			Assert.Equal(0, GameState.fine);
			Assert.Equal(0, GameState.chits);
			Assert.Equal(4300, GameState.bankChits);
			Assert.Equal(5, GameState.room);
		}

		[Fact]
		public void UnpaidFineThrowsThePlayerOut()
		{
			Dock(12);
			AdministrationProcessor administration = new AdministrationProcessor(game.input, beeper);
			// Transition cinematics mode is set to 0 first. With no chits anywhere the fine stays,
			// the perspective drops to 0 and the current transmission reports the unpaid fine.
			ProgramState.transitionCinematicsMode = 0;
			GameState.fine = 1000;
			Key(administration.Process, 'p');
			Assert.Equal(1000, GameState.fine);
			Assert.Equal(0, GameState.perspective);
			Assert.Equal(Text("fineNotPaid"), TransmissionUtil.GetCurrent().text);
		}

		[Fact]
		public void AGeneratedPirateOnTheBountyBoardCanBeMarked()
		{
			game.InGame("Wanted");
			game.OnStation();
			game.Press('i');
			game.Frames(30);
			// The first pirate of the generated cosmos is put alone on the bounty list. Two
			// presses of 'i' reach administration (room 12), and 'm' marks the pirate in a
			// transmission that names it.
			Ship pirate = Array.Find(GameState.ships, ship => ship != null && ship.faction == FactionType.Pirate);
			GameState.bounties = new List<int> { Array.IndexOf(GameState.ships, pirate) };
			game.Press('i');
			game.Press('i');
			Assert.Equal(12, GameState.room);
			game.Press('m');
			Assert.Contains(pirate.name, TransmissionUtil.GetCurrent().text);
		}

		[Fact]
		public void BountyBoardHandsInTokensAndMarksAShip()
		{
			Dock(12);
			AdministrationProcessor administration = new AdministrationProcessor(game.input, beeper);
			// Two hand-made ships at the station system's cosmos position (40, 80), both on the
			// bounty list; UpdateBountyShips is called after the list is set so that the board
			// shows both names.
			GameState.ships = new Ship[] {
				new Ship { name = "Rascal", species = 2, cosmosX = 40, cosmosZ = 80, currentAction = 6 },
				new Ship { name = "Scoundrel", species = 3, cosmosX = 40, cosmosZ = 80, currentAction = 7 }
			};
			GameState.shipCount = 2;
			GameState.bounties = new List<int> { 0, 1 };
			InterfaceUtil.UpdateBountyShips();
			string screen = GameDriver.Screen();
			Assert.Contains("Rascal", screen);
			Assert.Contains("Scoundrel", screen);
			// Down moves the selection from 0 to 1 and then wraps back to 0.
			Key(administration.Process, ConsoleKey.DownArrow);
			Assert.Equal(1, GameState.selectedShip);
			Key(administration.Process, ConsoleKey.DownArrow);
			Assert.Equal(0, GameState.selectedShip);
			// Marking Rascal sends one transmission pointing at system 0; marking it a second time
			// adds none.
			Key(administration.Process, 'm');
			Assert.Contains("Rascal", TransmissionUtil.GetCurrent().text);
			Assert.Equal(0, TransmissionUtil.GetCurrent().systemIndex);
			Key(administration.Process, 'm');
			Assert.Single(GameState.transmissions);
			// Handing in two completion tokens gives 10000 chits and leaves none in the hold; 'l'
			// then returns to the deck.
			InventoryUtil.Give(Constant.BOUNTY_COMPLETE_TOKEN, 2);
			Key(administration.Process, 'h');
			Assert.Equal(10000, GameState.chits);
			Assert.False(InventoryUtil.Contains(Constant.BOUNTY_COMPLETE_TOKEN));
			Key(administration.Process, 'l');
			Assert.Equal(5, GameState.room);
		}
	}
}
