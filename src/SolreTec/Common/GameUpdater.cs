using System;
using System.Linq;
using Google.Protobuf.Collections;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Internal;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Client;
using UniRx;
using UnityEngine;
using ZalmeNo.Internal.Proto.CubeGames;

namespace SolreTec.Common
{
	/// <summary>
	/// Asks the server on a timer while updates are allowed, applies the answers and balances, and
	/// goes to Disconnect after a silence.
	/// </summary>
	public class GameUpdater : Binder
	{
		private const float SilenceSeconds = 10f;

		[SerializeField] private bool _updateBalance = true;

		private bool _requesting;

		public DateTime ResponseLastTime { get; set; } = DateTime.Now;

		/// <summary>
		/// Whether answers update the shown balance.
		/// </summary>
		public bool UpdateBalance => _updateBalance;

		protected virtual float RequestInterval => 1f;

		public GameUpdater()
		{
			AddStart(() => ResponseLastTime = DateTime.Now);
			AddLoop(GetBalance, RequestInterval);
			AddLoop(CheckSilence, 1f);
		}

		/// <summary>
		/// Asks now, unless a request is still waiting or updates are held back.
		/// </summary>
		public void GetBalance()
		{
			if (_requesting || !CheckAvailableBalanceUpdate())
				return;

			_requesting = true;
			PingLog();
			Request().ObserveOnMainThread().Subscribe(res =>
			{
				_requesting = false;
				ResponseLastTime = DateTime.Now;
				if (!string.IsNullOrEmpty(GlobalModel.GetString("UpdaterMessage")))
					GlobalModel.Set("UpdaterMessage", "");
				ApplyResponse(res);
				OnUpdateBalance(res.Balances);
			}, err =>
			{
				_requesting = false;
				ApplyError(err);
			});
		}

		public virtual IObservable<PClientResponse> Request() => GameClient.Instance.Request(new PClientRequest());

		public virtual void ApplyResponse(PClientResponse res)
		{
		}

		/// <summary>
		/// An error status still means the server answered; the message is kept for the Disconnect scene.
		/// </summary>
		protected virtual void ApplyError(Exception err)
		{
			Log.Error($"Updater: {err.Message}");
			if (err is TcpException)
				ResponseLastTime = DateTime.Now;
			GlobalModel.Set("UpdaterMessage", err.Message);
		}

		/// <summary>
		/// Logs a request sent while the last answer is more than two seconds old.
		/// </summary>
		protected virtual void PingLog()
		{
			if ((DateTime.Now - ResponseLastTime).TotalSeconds > 2)
				Log.Warn($"Updater request, last answer at {ResponseLastTime:HH:mm:ss}");
		}

		protected virtual void GoToDisconnect() => SceneLogger.ChangeScene("Disconnect");

		protected virtual bool CheckAvailableBalanceUpdate() => true;

		protected virtual void OnUpdateBalance(RepeatedField<PBalance> balances)
		{
			if (UpdateBalance && balances.Count > 0)
				OnUpdateBalance(balances.First());
		}

		/// <summary>
		/// Writes the balance into the player fields of its place: P1Balance, P1BalanceReal, P1Currency.
		/// </summary>
		public void OnUpdateBalance(PBalance balance)
		{
			var place = (int)Math.Max(1, balance.Place);
			Model.Set(CommonUtils.Field(place, "Currency"), balance.Currency);
			Model.Set(CommonUtils.Field(place, "BalanceReal"), balance.Value);
			Model.Set(CommonUtils.Field(place, "Balance"), balance.Value);
		}

		private void CheckSilence()
		{
			if (CheckAvailableBalanceUpdate() && (DateTime.Now - ResponseLastTime).TotalSeconds > SilenceSeconds)
			{
				Log.Warn($"No answer for {SilenceSeconds} s");
				ResponseLastTime = DateTime.Now;
				GoToDisconnect();
			}
		}
	}
}
