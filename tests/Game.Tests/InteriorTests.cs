using System;
using Game;
using Xunit;

namespace Game.Tests
{
	public class InteriorTests
	{
		// A generated cosmos with transitions at once, in the game at its start (the home system)
		private static GameDriver InGame()
		{
			var game = new GameDriver();
			game.InGame("Interior");
			return game;
		}

		// On the surface of the home system's station (made a pirate port if asked), then I: docked
		private static GameDriver Docked(bool piratePort = false)
		{
			var game = InGame();
			game.OnStation().subType = piratePort ? (byte) 1 : (byte) 0;
			game.Press('i');
			Settle(game);
			return game;
		}

		// Frames until the camera has glided and turned to the player
		private static void Settle(GameDriver game)
		{
			// The camera is settled at 8 units per tile and 45 degrees per direction step: a
			// player at (28, 32) facing 2 needs the camera at (224, 256) with angle 90. The
			// 400-frame cap stops a glide that never settles from looping endlessly, and three
			// more frames follow either way.
			for (int i = 0; i < 400 && (GameState.camera3dX != 8 * GameState.player3dX || GameState.camera3dZ != 8 * GameState.player3dZ
				|| GameState.camera3dAngleY != GameState.player3dDirection * 45); i++)
				game.Frame();
			game.Frames(3);
		}

		/// <summary>
		/// Two overloads, because GameDriver.Press is called with a ConsoleKey for arrows and with
		/// a char for letters.
		/// </summary>
		private static void Walk(GameDriver game, ConsoleKey key)
		{
			game.Press(key);
			Settle(game);
		}

		private static void Walk(GameDriver game, char key)
		{
			game.Press(key);
			Settle(game);
		}

		// Frames until the player has reached the waypoint sought
		private static void Arrive(GameDriver game)
		{
			// seekingWaypoint is -1 once no waypoint is sought; up to 3000 frames allow for a long
			// route before the camera is settled.
			for (int i = 0; i < 3000 && GameState.seekingWaypoint != -1; i++)
				game.Frame();
			Settle(game);
		}

		private static (int, int, int) Player() => (GameState.player3dX, GameState.player3dZ, GameState.player3dDirection);

		[Fact]
		public void DockingPutsThePlayerAtTheOpenAirlock()
		{
			Docked();
			// Tile 4 just ahead at (29, 32) is the open airlock, contrasted in the next test with
			// 2 when it is shut.
			Assert.Equal((1, 5), (GameState.perspective, GameState.room));
			Assert.Equal((28, 32, 2), Player());
			Assert.Equal(4, GameState.wall3dTiles[29, 32]);
		}

		[Fact]
		public void TheBridgeFromOutsideLeavesIntoTheShipWithTheAirlockShut()
		{
			var game = InGame();
			// B from outside opens room 13; L from there lands in room 5 at (4, 32) facing 6.
			game.Press('b');
			Assert.Equal((1, 13), (GameState.perspective, GameState.room));
			game.Press('l');
			Settle(game);
			Assert.Equal(5, GameState.room);
			Assert.Equal((4, 32, 6), Player());
			Assert.Equal(2, GameState.wall3dTiles[29, 32]);
			// After 30 frames the screen shows the ship's quarters entry but not the station's
			// bank, since no station is docked.
			game.Frames(30);
			Assert.Contains(ProgramState.language.GetText("sdarsQuarters"), GameDriver.Screen());
			Assert.DoesNotContain(ProgramState.language.GetText("sdarsBank"), GameDriver.Screen());
		}

		[Fact]
		public void TheWalkingViewDrawsTheInteriorWithTheStationMenuAndTheKeysChangeItsLook()
		{
			var game = Docked();
			game.Frames(30);
			Assert.Contains(ProgramState.language.GetText("sdarsBank"), GameDriver.Screen());
			string normal = GameDriver.Screen(true);
			Assert.Contains("▌", normal);
			// F4 sets renderMode3d to 1 and F6 turns fog off; each changes the drawn screen from
			// the one before.
			game.Press(ConsoleKey.F4);
			string antiAliased = GameDriver.Screen(true);
			Assert.Equal(1, ProgramState.renderMode3d);
			Assert.NotEqual(normal, antiAliased);
			game.Press(ConsoleKey.F6);
			Assert.False(ProgramState.fogOn3d);
			Assert.NotEqual(antiAliased, GameDriver.Screen(true));
			// a one-pixel face left of the view is left out; floor and ceiling grids longer one way than the other draw
			Graphics3D.AddFaceToOpaqueBuffer(0, -2, 50, -2, 70, 0);
			Graphics3D.AddFaceToAlphaBuffer(0, -2, 50, -2, 70, 0);
			GameState.floor3dTiles = new byte[64, 30];
			GameState.ceiling3dTiles = new byte[64, 30];
			Graphics3D.DrawFloorAndCeiling(20);
		}

		[Fact]
		public void WalkingStepsTurnsAndStrafesThroughTheOpenAirlock()
		{
			var game = Docked();
			// Facing 2 moves along +x: W and UpArrow each step one tile and S steps back, while
			// RightArrow turns to 3 and two LeftArrows turn to 1.
			Walk(game, 'w');
			Assert.Equal((29, 32, 2), Player());
			Walk(game, ConsoleKey.UpArrow);
			Assert.Equal((30, 32, 2), Player());
			Walk(game, 's');
			Assert.Equal((29, 32, 2), Player());
			Walk(game, ConsoleKey.RightArrow);
			Assert.Equal((29, 32, 3), Player());
			Walk(game, ConsoleKey.LeftArrow);
			Walk(game, ConsoleKey.LeftArrow);
			Assert.Equal((29, 32, 1), Player());
		}

		// A game loaded with the player standing on the database's waypoint: E from outside opens engineering, not the database
		[Fact]
		public void ARoomKeyFromOutsideAfterLoadingOpensThatRoom()
		{
			var game = InGame();
			// Player and camera are set consistently (72 = 8 × 9, 280 = 8 × 35, angle 0), so no
			// glide is pending when E is pressed.
			GameState.player3dX = 9;
			GameState.player3dZ = 35;
			GameState.player3dDirection = 0;
			GameState.camera3dX = 72;
			GameState.camera3dZ = 280;
			GameState.camera3dAngleY = 0;
			game.Press('e');
			game.Frames(10);
			Assert.Equal((1, 15), (GameState.perspective, GameState.room));
		}

		[Fact]
		public void WallsAndTheShutAirlockStopThePlayer()
		{
			var game = InGame();
			game.Press('b');
			game.Press('l');
			Settle(game);
			// Waypoint 22 is (28, 32) facing 2, in front of the shut airlock, so W cannot move and
			// turning back to face it shows the airlock message.
			InteriorUtil.PutPlayerOnWaypoint(22);
			Walk(game, 'w');
			Assert.Equal((28, 32, 2), Player());
			Walk(game, ConsoleKey.RightArrow);
			Walk(game, ConsoleKey.LeftArrow);
			Assert.Equal(ProgramState.language.GetText("airlockDoor"), ProgramState.message);
			// The tile to the left blocks a strafe while the tile behind is open, so S reaches x
			// 27.
			Walk(game, 'a');
			Assert.Equal((28, 32, 2), Player());
			Walk(game, 's');
			Assert.Equal((27, 32, 2), Player());
		}

		[Fact]
		public void AMenuKeyWalksTheRouteToTheRoomAndOpensIt()
		{
			var game = Docked();
			// E from the deck starts a walk to waypoint 19 rather than jumping; arriving opens
			// room 15 with the player at (26, 35) facing 0.
			game.Press('e');
			Assert.Equal(19, GameState.seekingWaypoint);
			Arrive(game);
			Assert.Equal((26, 35, 0), Player());
			Assert.Equal(15, GameState.room);
		}

		[Fact]
		public void EveryStationKeyPressedTwiceJumpsToItsRoom()
		{
			var game = Docked();
			// The parts key depends on the parity of inSystem + inEntity: an odd sum uses P for
			// room 3, an even sum uses N for room 4.
			bool parts = (GameState.inSystem + GameState.inEntity) % 2 == 1;
			foreach (var (key, room) in new[] { ('b', 13), ('m', 17), ('c', 14), ('e', 15), ('u', 16), ('o', 0), (' ', 1), (parts ? 'p' : 'n', parts ? 3 : 4), ('y', 6), ('k', 10), ('i', 12) })
			{
				// Each pass resets the room to 5 and the player to waypoint 22, so every double
				// press starts from the same place; Space is pressed with both its key and its
				// char.
				GameState.room = 5;
				InteriorUtil.PutPlayerOnWaypoint(22);
				Settle(game);
				if (key == ' ')
				{
					game.Press(ConsoleKey.Spacebar, ' ');
					game.Press(ConsoleKey.Spacebar, ' ');
				}
				else
				{
					game.Press(key);
					game.Press(key);
				}
				Assert.Equal(room, GameState.room);
			}
		}
		[Fact]
		public void LeavingFromTheStationWalksBackToTheShipAndThenUndocks()
		{
			var game = Docked();
			// From waypoint 24, the first L walks to waypoint 22 at the airlock, and the second L,
			// pressed there, undocks to perspective 0.
			InteriorUtil.PutPlayerOnWaypoint(24);
			Settle(game);
			game.Press('l');
			Assert.Equal(22, GameState.seekingWaypoint);
			Arrive(game);
			Assert.Equal((28, 32, 2), Player());
			game.Press('l');
			Assert.Equal(0, GameState.perspective);
		}

		[Fact]
		public void AnUnpaidFineSendsTheLeavingPlayerToAdministration()
		{
			var game = Docked();
			// With a fine owed, L routes to waypoint 39 instead of 22 and the player stays inside.
			GameState.fine = 100;
			game.Press('l');
			Assert.Equal(39, GameState.seekingWaypoint);
			Assert.Equal(1, GameState.perspective);
		}

		[Fact]
		public void APiratePortOpensItsShopShutsAdministrationAndLetsAFinedPlayerGo()
		{
			var game = Docked(true);
			// In a pirate port, (43, 23) and (39, 23) hold each other's wall values compared with
			// the normal station (5 and 3 here, against 3 and 5), with different textures. Further
			// tiles and the ceiling at (38, 32) change as well.
			Assert.Equal((5, 15), (GameState.wall3dTiles[43, 23], GameState.texture3dTiles[43, 23]));
			Assert.Equal((3, 8), (GameState.wall3dTiles[39, 23], GameState.texture3dTiles[39, 23]));
			Assert.Equal(80, GameState.texture3dTiles[37, 24]);
			Assert.Equal((0, 73), (GameState.wall3dTiles[38, 43], GameState.texture3dTiles[38, 43]));
			Assert.Equal((70, 7, 77), (GameState.texture3dTiles[45, 32], GameState.texture3dTiles[33, 31], GameState.texture3dTiles[44, 31]));
			Assert.Equal(8, GameState.ceiling3dTiles[38, 32]);
			// T twice opens room 8; afterwards, the fine set below does not stop L from undocking
			// at once.
			game.Press('t');
			game.Press('t');
			Assert.Equal(8, GameState.room);
			GameState.room = 5;
			InteriorUtil.PutPlayerOnWaypoint(22);
			Settle(game);
			GameState.fine = 100;
			game.Press('l');
			Assert.Equal(0, GameState.perspective);
		}

		[Fact]
		public void AStationKeepsItsPeopleAndPostersAndItsAdministrationDoorOpen()
		{
			Docked();
			Assert.Equal((5, 6), (GameState.wall3dTiles[39, 23], GameState.texture3dTiles[39, 23]));
			Assert.Equal((3, 5), (GameState.wall3dTiles[43, 23], GameState.texture3dTiles[43, 23]));
			Assert.Equal((10, 63), (GameState.wall3dTiles[38, 43], GameState.texture3dTiles[38, 43]));
			// In a normal station the texture at (44, 31) lies within 74..76, where the pirate
			// port has 77.
			Assert.InRange(GameState.texture3dTiles[44, 31], 74, 76);
			Assert.Equal(2, GameState.ceiling3dTiles[38, 32]);
		}

		// The billboard face standing on a tile
		private static Face3D Billboard(int x, int z)
		{
			Map3D map = GameState.spaceStationMap;
			// Billboards are faces whose nodeIndexB is -1, matched by the tile of their single
			// node; Array.Find returns null when none stands on the tile.
			return Array.Find(map.faces, f => f != null && f.nodeIndexB == -1 && map.nodes[f.nodeIndexA].tileX == x && map.nodes[f.nodeIndexA].tileZ == z);
		}

		[Fact]
		public void TheShipShowsItsCargoCrewTrophiesAndTheCountdown()
		{
			var game = InGame();
			// Bay 5 holds 50 of an item, collectible 240 is found and the countdown runs, all
			// before C builds the ship's interior, so its billboards and textures reflect them.
			GameState.inventory[5, 0] = 50;
			AttributeUtil.Add(GameState.collectibles, 240);
			GameState.destructionSystemOn = true;
			GameState.destructionCountdown = 12;
			game.Press('c');
			Assert.Equal(44, Billboard(15, 36).textureIndex);
			Assert.Equal(73, Billboard(13, 37).textureIndex);
			Assert.Equal(CrewUtil.GetCrewTexture(GameState.crew[0, 0]), Billboard(18, 25).textureIndex);
			Assert.Equal(73, Billboard(20, 29).textureIndex);
			// Wall texture 40 carries collectible 240's image, checked by one matching pixel;
			// textures 81 and 31 are the same object.
			Assert.Equal(Resource.items[240][0, 0], Resource.wallTextures[40].bitmap[0, 14]);
			Assert.True(Resource.wallTextures[12].animated);
			Assert.Same(Resource.wallTextures[81], Resource.wallTextures[31]);
		}

		[Fact]
		public void FacingAPersonStartsTheirConversationAndSpaceEndsIt()
		{
			var game = Docked();
			InteriorUtil.PutPlayerOnWaypoint(24);
			Settle(game);
			Walk(game, ConsoleKey.LeftArrow);
			Walk(game, ConsoleKey.LeftArrow);
			// From waypoint 24, two left turns and seven steps reach (36, 39) facing 0; the first
			// further left turn starts nothing, and the second faces the person and opens the
			// conversation.
			for (int i = 0; i < 7; i++)
				Walk(game, 'w');
			Assert.Equal((36, 39, 0), Player());
			Walk(game, ConsoleKey.LeftArrow);
			Assert.Null(GameState.conversation);
			Walk(game, ConsoleKey.LeftArrow);
			Assert.NotNull(GameState.conversation);
			string text = GameState.conversation.text;
			// Looks for at most the first 20 characters of the text on screen, or the whole text
			// when it is shorter.
			Assert.Contains(text.Substring(0, Math.Min(20, text.Length)), GameDriver.Screen());
			game.Press(ConsoleKey.Spacebar, ' ');
			Assert.Null(GameState.conversation);
		}
	}
}
