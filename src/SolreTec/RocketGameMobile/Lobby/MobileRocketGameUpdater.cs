/*
 * Adapts the rocket balance updater to the mobile lobby. It requests pilot info for the global
 * ReferrerId, stops balance updates while the app is paused, and sends the player to the Update
 * scene on a too-old client error. From the full balance list, stored as AllBalances for the lobby
 * states, it shows the one matching the current referrer.
 */
using System;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using Google.Protobuf.Collections;
using RocketGame;
using SolreTec.RocketGame.InternalRocket;
using ZalmeNo.Internal.Proto.CubeGames;
using UnityEngine.SceneManagement;

namespace SolreTec.RocketGameMobile.Lobby
{
	public class MobileRocketGameUpdater : RocketGameUpdater
	{
		protected override void BindOnStart()
		{
			base.BindOnStart();
			// Re-selects the shown balance from the stored list on every ReferrerId change,
			// without a new request.
			AutoBind(Constants.OnChanged("ReferrerId"), OnRefreshBalance);
		}

		public override IObservable<PClientResponse> Request()
		{
			// Sends a ping stamped with local file time and an info query; the referrer is 0 when
			// none is set.
			return RocketGameClient.Instance.Request(
				new PPilotGameRequest()
				{
					Ping = new PPilotPing()
					{
						Time = (ulong)DateTime.Now.ToFileTime(),
					},
					Info = new PPilotInfo(),
				}, new PClientRequest()
				{
					Module = PModule.PGamesPilot,
					PlayersCount = new PPlayersCount()
					{
						PlayerCount = 1,
					},
					Referrer = GlobalModel.GetLong("ReferrerId", 0L),
				}, true);
		}

		private bool _isNotPaused = true;
		/// <summary>
		/// On resume the last-response time is reset to now and the balance is fetched at once.
		/// </summary>
		private void OnApplicationPause(bool paused)
		{
			_isNotPaused = !paused;
			if (!paused)
			{
				ResponseLastTime = DateTime.Now;
				GetBalance();
			}
		}

		protected override bool CheckAvailableBalanceUpdate() => _isNotPaused;

		protected override void GoToDisconnect()
		{
			GlobalModel.Set("ReturnGameScene", SceneManager.GetActiveScene().name);
			base.GoToDisconnect();
		}

		protected override void ApplyError(Exception err)
		{
			base.ApplyError(err);
			// Only a status error with exactly this message redirects; every other error gets base
			// handling only.
			if (err is GameTcpException<PStatus> && err.Message == "client version is too old")
				SceneLogger.ChangeScene("Update");
		}

		protected override void OnUpdateBalance(RepeatedField<PBalance> balances)
		{
			if (!UpdateBalance)
				return;

			SinglePlayerBalanceUpdate(balances.ToList());
		}

		protected void SinglePlayerBalanceUpdate(System.Collections.Generic.List<PBalance> balances)
		{
			Model.Set("AllBalances", balances);

			PBalance balanceData;
			// Takes the balance whose referrer matches ReferrerId, otherwise the first one. For
			// example, referrers [3, 8] with ReferrerId 8 show the second, and with ReferrerId 5
			// the first. An empty list yields a placeholder at place 1 in P1Currency.
			if (balances.Any(b => (long)b.Referrer == GlobalModel.GetLong("ReferrerId", 0L)))
			{
				balanceData = balances.First(b => (long)b.Referrer == GlobalModel.GetLong("ReferrerId", 0L));
			}
			else
			{
				balanceData = balances.FirstOrDefault() ?? new PBalance
				{
					Currency = Model.GetString("P1Currency", ""),
					Place = 1, Referrer = (ulong)GlobalModel.GetLong("ReferrerId", 0L)
				};
			}

			OnUpdateBalance(balanceData);
		}

		protected void OnRefreshBalance()
		{
			// Does nothing until a balance list has been stored.
			var allBalances = Model.GetList<PBalance>("AllBalances", null);
			if (allBalances != null)
				SinglePlayerBalanceUpdate(allBalances);
		}
	}
}
