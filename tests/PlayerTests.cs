/*
 * Exercises the place-1 player panel through a full round: stepping and placing bets, cancelling,
 * taking a win mid-flight, losing at the crash, jackpot popups and the jackpot bar. The
 * constructor sets short betting phases and two extra jackpots before the server starts. Tests
 * follow the player state machine "player_1_fsm" through its state names via UntilPlayer, and the
 * helpers BetAtRoundStart and FlyWithABet bring the player to a live bet before each check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Settings;
using Server;
using SolreTec;
using SolreTec.RocketGame.InternalRocket;
using UniRx;
using UnityEngine;
using Xunit;
using ZalmeNo.Internal.Proto.CubeGames;

namespace Tests
{
	public class PlayerTests : ServerTest
	{
		public PlayerTests()
		{
			Data.BetSeconds = 3;
			Data.Growth = 0.15;
			// Jackpots 2 and 3 join the one the bar already shows as "Mini", giving three items.
			Data.Jackpots.Add(new JackpotData { Id = 2, Name = "Major", Start = 100000 });
			Data.Jackpots.Add(new JackpotData { Id = 3, Name = "Grand", Start = 500000 });
			StartServer();
		}

		/// <summary>
		/// Null until the player state machine exists, so waits can start before the game is up.
		/// </summary>
		private static string Player => Model.Get<FSM>("player_1_fsm")?.Current?.StateName;

		private static PPilotBet PilotBet => Model.Get<PPilotBet>("P1PilotBet");

		private static void UntilPlayer(string state, double seconds = 20) => Until(() => Player == state, seconds);

		/// <summary>
		/// Waits for a round to open and places the bet at its start.
		/// </summary>
		private static void BetAtRoundStart()
		{
			// Waiting for "Wait" first ensures "Ready" belongs to a newly opened round, not the
			// one the game joined.
			UntilPlayer("Wait");
			UntilPlayer("Ready");
			HostInput.Touch("MainButton");
			UntilPlayer("Bet");
		}

		/// <summary>
		/// Bets until a flight carries the bet (a round may crash at x1.00, before any flight).
		/// </summary>
		private static void FlyWithABet()
		{
			// Tries at most four rounds; a round that goes to "Lose" crashed before the bet could
			// fly.
			for (int round = 1; round < 5; round++)
			{
				BetAtRoundStart();
				Until(() => Player is "Play" or "Lose");
				if (Player == "Play")
					return;
			}

			Assert.Fail("no flight");
		}

		[Fact]
		public void PlayerStepsTheBetPlacesItAndCancelsIt()
		{
			OpenGame(20);
			UntilPlayer("Wait");
			UntilPlayer("Ready");
			HostInput.Touch("BetUp");
			// One step up from the lowest bet of 1.00 gives 2.00; placing it takes 20.00 down to
			// 18.00, and cancelling gives it back.
			Assert.Equal("2.00 EUR", Shown("PlayerBet"));
			HostInput.Touch("MainButton");
			UntilPlayer("Bet");
			Assert.Equal("CANCEL", Shown("MainButtonText"));
			Until(() => Shown("PlayerBalance") == "18.00 EUR");

			HostInput.Touch("MainButton");
			UntilPlayer("Ready");
			Until(() => Shown("PlayerBalance") == "20.00 EUR");
		}

		[Fact]
		public void BetStaysWithinTheListAndTheBalance()
		{
			OpenGame(3);
			UntilPlayer("Ready");
			HostInput.Touch("BetDown");
			Assert.Equal("1.00 EUR", Shown("PlayerBet"));
			// At a 3.00 balance the lowest bet, 1.00, disables the down button.
			Assert.False(HostInput.Find("BetDown").GetComponent<UnityEngine.UI.Button>().interactable);
			for (int i = 0; i < 8; i++)
				Model.EventManager.Invoke("OnBetUpClick");
			Assert.Equal("50.00 EUR", Shown("PlayerBet"));
			Assert.False(HostInput.Find("BetUp").GetComponent<UnityEngine.UI.Button>().interactable);
			// At the top bet of 50.00 both the up button and, since the balance only covers 3.00,
			// the main button are disabled.
			Assert.False(HostInput.Find("MainButton").GetComponent<UnityEngine.UI.Button>().interactable);

			Model.EventManager.Invoke("OnMainButtonClick");
			UntilPlayer("Error");
			Assert.Equal("Not enough money for this bet", Shown("PlayerErrorText"));
			// After the error the bet drops to 2.00, a step the 3.00 balance covers.
			UntilPlayer("Ready", 5);
			Assert.Equal("2.00 EUR", Shown("PlayerBet"));
		}

		[Fact]
		public void TakeDuringTheFlightCountsTheWinIntoTheBalance()
		{
			OpenGame(20);
			for (int round = 1; ; round++)
			{
				FlyWithABet();
				HostInput.Touch("MainButton");
				// A take can lose the race with the crash; the loop retries up to four flights.
				Until(() => Player is "Take" or "Lose");
				if (Player == "Take")
					break;
				Assert.True(round < 4, "every flight crashed before the take");
			}

			var bet = PilotBet;
			Assert.Equal(PPilotBetStatus.Win, bet.Status);
			Until(() => Visible("StateWin"));
			// Kf holds the multiplier in hundredths: Kf 153 shows "x1.53", and Kf 105 shows
			// "x1.05" because of the two-digit format.
			Assert.Equal(($"x{bet.Kf / 100}.{bet.Kf % 100:00}", GameUtils.FormatValue((long)bet.Win, null, "EUR")), (Shown("WinKf"), Shown("WinAmount")));
			// Waits until the panel matches the model and a win has come in on top of the 1900
			// left after the 1.00 bet.
			Until(() => Shown("PlayerBalance") == GameUtils.FormatValue(Model.GetLong("P1Balance"), null, "EUR") && Model.GetLong("P1Balance") > 1900);
		}

		[Fact]
		public void BetLeftToTheCrashIsLost()
		{
			OpenGame(20);
			BetAtRoundStart();
			UntilPlayer("Lose", 40);
			Assert.Equal(PPilotBetStatus.Accept, PilotBet.Status);
			// 20.00 minus the lost 1.00 bet is 1900 in hundredths; the bet stays Accept, not Win.
			Assert.Equal(1900, Model.GetLong("P1Balance"));
			UntilPlayer("Ready", 10);
		}

		[Fact]
		public void TakeWhoseAnswerWasLostFallsBackToTheStoredBets()
		{
			OpenGame(20);
			FlyWithABet();
			var bet = PilotBet;
			var taken = false;
			// Takes the bet directly on the server so that the client's own take later finds it
			// already won.
			RocketGameClient.Instance.Request(new PPilotGameRequest { Take = new PPilotTake { Place = 1, Id = bet.Id } }, null, true)
				.Subscribe(res => taken = res.Pilot.Bet?.Status == PPilotBetStatus.Win, err => { });
			Until(() => taken);

			HostInput.Touch("MainButton");
			UntilPlayer("Take");
			Assert.Equal(PPilotBetStatus.Win, PilotBet.Status);
		}

		[Fact]
		public void TakeOfABetTheServerDoesNotKnowGivesUpAfterFiveSecondsEachTime()
		{
			Data.Growth = 0.0001;
			OpenGame(20);
			Until(() => Player == "Wait" && Model.Get<PPilotState>("State")?.GameState == PEventGameState.Play, 20);
			// Injects a bet id the server has never issued, so every take must go unanswered.
			Model.Set("P1PilotBet", new PPilotBet { Id = 999, Place = 1, Status = PPilotBetStatus.Accept });
			for (int visit = 1; visit <= 2; visit++)
			{
				var start = Time.time;
				Model.Get<FSM>("player_1_fsm").Change("TakeWait");
				UntilPlayer("Wait");
				// Each visit to "TakeWait" gives up after 5 to 6 seconds, and the second visit
				// must not be shortened by the first.
				Assert.InRange(Time.time - start, 5f, 6f);
			}
		}

		[Fact]
		public void GrabShowsTheBetTimesTheMultiplierDuringTheFlight()
		{
			OpenGame(20);
			FlyWithABet();

			var grab = Regex.Match(Shown("GrabText"), @"^GRAB <mspace=\d+>(.+)</mspace>$");
			// The grab text is the 100-unit bet times MainKfView over 100, for example 100 × 250 /
			// 100 = 250, then formatted.
			Assert.Equal(GameUtils.FormatValue(100 * Model.GetLong("MainKfView") / 100), grab.Groups[1].Value);
		}

		[Fact]
		public void PanelShowsThisPlacesPopupsAndTheJackpotHoldsItsState()
		{
			var code = OpenGame(20);
			Command($"cash 1001 {code} 5");
			Until(() => Shown("PopupTitle") == "Cash in");
			Assert.Equal("5.00", Shown("PopupAmount"));
			Command($"bonus {code} 2");
			Until(() => Shown("PopupTitle") == "Final bonus");

			UntilPlayer("Wait");
			UntilPlayer("Ready");
			Command($"jackpot {code} 1");
			// Jackpot 1 is the "Mini" jackpot, and its win shows both the popup and the jackpot
			// state.
			Until(() => Shown("PopupTitle") == "Mini" && Visible("StateJp"));
			HostInput.Touch("MainButton");
			UntilPlayer("Bet");
			Assert.False(Visible("StateWaitPlay"));
			// While the popup lasts, the jackpot state holds even after betting, in place of
			// "StateWaitPlay".
			Assert.True(Visible("StateJp"));

			Until(() => !Visible("Popup"));
			// Once the popup closes, the panel shows the state matching the current "P1Status".
			Assert.True(Visible($"State{Model.Get("P1Status", RocketGame.EPilotPlayerStateType.Empty)}"));
			Assert.False(Visible("StateJp"));
		}

		[Fact]
		public void JackpotsBarShowsOneItemPerJackpotAndRocksWhenTooWide()
		{
			OpenGame();
			Until(() => Shown("JackpotName#3") == "Grand");
			Assert.Equal(new[] { "Mini", "Major" }, new[] { Shown("JackpotName"), Shown("JackpotName#2") });
			Assert.False(Visible("JackpotEmpty"));

			var grid = HostInput.Find("JackpotGrid").transform;
			var positions = new HashSet<float>();
			// Two seconds of 0.05-second frames; more than ten distinct x positions show the grid
			// keeps moving.
			for (int i = 0; i < 40; i++)
			{
				EngineHost.Frame(0.05f);
				positions.Add(grid.localPosition.x);
			}
			Assert.True(positions.Count > 10);
		}
	}
}
