using System;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Settings;
using SolreTec.Common;
using SolreTec.RocketGame.InternalRocket;
using SolreTec.RocketGameMobile;
using ZalmeNo.Internal.Proto.CubeGames;

namespace RocketGame
{
	/// <summary>
	/// Polls the round and writes what the game reads: "State", "MainKfView" (the multiplier in
	/// hundredths), "Jackpots" and "PilotPlayerBets"; raises "OnPilotEvent" for the game's events and
	/// hands each bet the server holds to its player's state machine as "OnPlayerBetRefresh".
	/// </summary>
	public class RocketGameUpdater : GameUpdater
	{
		protected override float RequestInterval => 0.2f;

		protected override void BindOnStart()
		{
			base.BindOnStart();
			AutoBind<PGameEvent>("OnGameEvent", OnGameEvent);
		}

		public override IObservable<PClientResponse> Request() =>
			RocketGameClient.Instance.Request(new PPilotGameRequest { Info = new PPilotInfo() }, null, true);

		public override void ApplyResponse(PClientResponse res)
		{
			var pilot = res.Pilot;
			if (pilot == null)
				return;

			Model.Set("State", pilot.State);
			Model.Set("MainKfView", (long)pilot.State.Value);
			// The jackpots bar is rebuilt only when a jackpot changed.
			if (!pilot.Jackpots.SequenceEqual(Model.Get("Jackpots", new List<PEventJackpot>())))
				Model.Set("Jackpots", pilot.Jackpots.ToList());
			Model.Set("PilotPlayerBets", pilot.Bets.ToList());
			foreach (var pilotEvent in pilot.Events)
				Model.EventManager.Invoke("OnPilotEvent", pilotEvent);
			foreach (var bet in pilot.Bets.Where(b => b.Status == PPilotBetStatus.Accept))
				Model.Get<FSM>($"player_{bet.Place}_fsm")?.Invoke("OnPlayerBetRefresh", bet);
		}

		protected override void GoToDisconnect()
		{
			Model.GetList("playerfsms", new List<FSM>()).ForEach(fsm => fsm.Invoke("OnDisconnect"));
			base.GoToDisconnect();
		}

		/// <summary>
		/// The server moved the device to another referrer while it plays.
		/// </summary>
		private void OnGameEvent(PGameEvent gameEvent)
		{
			if (gameEvent.ReferrerChanged is { Referrer: > 0 } changed)
				ReferrerUtils.ReferrerId = (long)changed.Referrer;
		}
	}
}
