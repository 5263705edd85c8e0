/*
 * Drives the game scene end to end against the test server started in the constructor: it opens
 * the game, sends server commands and checks scene, state machine and model values. Each test
 * first opens the game or lobby, then changes the server through Command and waits for the client
 * to react before asserting. Round reads the current round phase from the shared model, and
 * several tests use it to check which phase the game resumes in.
 */
using System.Text.RegularExpressions;
using Host;
using org.ElvoMex.Core.Settings;
using SolreTec;
using SolreTec.Common;
using UnityEngine;
using Xunit;
using ZalmeNo.Internal.Proto.CubeGames;
using Settings = org.ElvoMex.Core.Utils.Settings;

namespace Tests
{
	public class GameTests : ServerTest
	{
		public GameTests() => StartServer();

		/// <summary>
		/// Falls back to Unknown when no "State" entry is in the model yet, so callers can compare
		/// before the first state arrives.
		/// </summary>
		private static PEventGameState Round => Model.Get<PPilotState>("State")?.GameState ?? PEventGameState.Unknown;

		[Fact]
		public void GameWaitsForARoundAndTheLobbyButtonGoesBack()
		{
			// Paying 10 into the shown pin is what enables Play; the button stays off at a zero
			// balance.
			OpenLobby(1001);
			Command($"cash 1001 {Shown("Pin")} 10");
			Until(() => HostInput.Find("Play").GetComponent<UnityEngine.UI.Button>().interactable);
			HostInput.Touch("Play");
			Until(() => EngineHost.ActiveScene == Scenes.Game);
			// One short frame after the scene switch catches the state machine still in "Init"
			// with the loading window up.
			EngineHost.Frame(0.05f);
			Assert.Equal("Init", Settings.Fsm.Current.StateName);
			Assert.True(Visible("LoadingWindow"));

			Until(() => Settings.Fsm.Current.StateName == "Ready");
			// A fresh game may join either phase of a running round, so both are accepted.
			Assert.Contains(Round, new[] { PEventGameState.Bet, PEventGameState.Play });
			Assert.False(Visible("LoadingWindow"));
			HostInput.Touch("Lobby");
			Until(() => EngineHost.ActiveScene == "Mobile_Lobby");
		}

		[Fact]
		public void MaintenanceBlocksTheGameUntilTheNextBettingPhase()
		{
			OpenGame();
			Command("flag maintenance on Back soon");
			Until(() => Visible("GameBlockedWindow"));
			Assert.Equal("Back soon", Shown("GameBlockedMessage"));
			Assert.True(GlobalModel.GetBool("MuteAllSound"));

			Command("flag maintenance off");
			// The second argument is the wait limit in seconds; the game only unblocks when the
			// next betting phase starts, which can take longer than the default.
			Until(() => !Visible("GameBlockedWindow"), 15);
			Assert.Equal(PEventGameState.Bet, Round);
			Assert.Equal("Ready", Settings.Fsm.Current.StateName);
			Assert.False(GlobalModel.GetBool("MuteAllSound"));
		}

		[Fact]
		public void GameBalanceFollowsTheReferrer()
		{
			var code = OpenGame(25);
			// OpenGame(25) yields a balance of 2500 in hundredths, shown as 25.00.
			Until(() => Model.GetLong("P1Balance") == 2500);
			Assert.Equal("EUR", Model.GetString("P1Currency"));

			Command($"cash 1002 {code} 7");
			// Moving the code to referrer 1002 switches the game to that referrer's 7.00 USD, 700
			// in hundredths.
			Command($"move {code} 1002");
			Until(() => Model.GetLong("P1Balance") == 700);
			Assert.Equal("USD", Model.GetString("P1Currency"));
			Assert.Equal(1002, GlobalModel.GetLong("ReferrerId"));
		}

		[Fact]
		public void PausedGameWithABetStaysAndStopsAsking()
		{
			var code = OpenGame(25);
			Until(() => Model.GetLong("P1Balance") == 2500);
			// Stores an accepted bet for place 1, which is what keeps the paused game from going
			// back to the lobby.
			Model.Set(CommonUtils.Field(1, "PilotBet"), new PPilotBet { Status = PPilotBetStatus.Accept });
			EngineHost.Pause(true);
			Command($"cash 1001 {code} 5");
			Wait(1.5);
			Assert.Equal(Scenes.Game, EngineHost.ActiveScene);
			// The 5.00 paid during the pause must not arrive yet; after resuming it adds up to
			// 2500 + 500 = 3000.
			Assert.Equal(2500, Model.GetLong("P1Balance"));

			EngineHost.Pause(false);
			Until(() => Model.GetLong("P1Balance") == 3000);
		}

		[Fact]
		public void PauseWithoutABetGoesBackToTheLobby()
		{
			OpenGame();
			EngineHost.Pause(true);
			Until(() => EngineHost.ActiveScene == "Mobile_Lobby");
		}

		[Fact]
		public void OutdatedClientLeavesTheGameForUpdate()
		{
			OpenGame();
			Command("minversion 2.0.0");
			Until(() => EngineHost.ActiveScene == "Update");
		}

		[Fact]
		public void LostServerSendsTheGameToDisconnectAndBack()
		{
			OpenGame();
			Command($"approve {DevicePin()}");
			Server.Stop();
			Until(() => EngineHost.ActiveScene == "Disconnect", 15);
			Server.Start(Port);
			Until(() => EngineHost.ActiveScene == Scenes.Game, 20);
		}

		[Theory]
		[InlineData("update_available", "Update", "Update")]
		[InlineData("lang_changed", "SelectGameLoad", Scenes.Game)]
		[InlineData("games_changed", Scenes.Game, Scenes.Game)]
		public void SystemFlagsShowTheirMessageThenChangeScene(string flag, string via, string scene)
		{
			OpenGame();
			// Keeps the current root object so the test can tell a real reload from the same scene
			// staying up.
			var root = HostInput.Find(Scenes.Game);
			Command($"flag {flag} on");
			Until(() => Visible("SystemMessageWindow"));
			// The message ends with a countdown of 1 to 5 seconds, for example " in 5 s".
			Assert.Matches(@" in [1-5] s$", Shown("SystemMessage"));
			Frames(4.9f);
			// Just under five seconds later the scene must not have been rebuilt yet.
			Assert.Same(root, HostInput.Find(Scenes.Game));

			Until(() => EngineHost.ActiveScene == via);
			// For "games_changed" the transit and target are both the game scene, so only a new
			// root object proves the reload happened.
			Until(() => EngineHost.ActiveScene == scene && HostInput.Find(scene) != root);
		}
	}
}
