/*
 * Drives one player seat's UI in the rocket game. Each value it shows comes from Model fields
 * named with Index, and Bind subscribes to their change events so texts redraw and status reaches
 * child IPlayerStateSubscriber components. Awake gathers subscribers and pushes Index into indexed
 * children. Start binds, draws bet and balance, and listens for format refreshes and pilot events.
 * A win runs a timed count-up of the balance, a jackpot display holds back status changes until it
 * ends, and pilot events open cash and bonus popups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MEC;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Core.Utils;
using org.ElvoMex.Tools.Anims.AnimCore;
using RocketGame;
using RocketGame.Game;
using RocketGame.Tools;
using RocketGame.UI.State;
using RocketGame.UI.Players;
using SolreTec.Common;
using SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Common.GameComponents.GameEvent.Popup;
using SolreTec.Common.Tools.Indexing;
using ZalmeNo.Internal.Proto.CubeGames;
using TMPro;
using Tools.Directors;
using UnityEngine;

namespace SolreTec.RocketGameMobile
{
	public class RocketPlayerMobile : ARocketStateBehaviour
	{
		[SerializeField] private PlayerPopupController popups;
		
		[SerializeField] private TMP_Text tError;
		[SerializeField] private TMP_Text tBet;
		[SerializeField] private TMP_Text tKf;
		[SerializeField] private TMP_Text tWin;
		[SerializeField] private GameObject goError;
		[SerializeField] private TextMPCacheSetter tBalance;
		[SerializeField] private RocketTextAnimCounterMP tBalanceAnim;
		[SerializeField] private AxAnim _animBalanceBack;
		[SerializeField] private AxAnim _animBetBack;
		

		/// <summary>
		/// Gathered once in AwakeThis, including inactive children; every SetState forwards to all
		/// of them.
		/// </summary>
		private List<IPlayerStateSubscriber> _playerStateSubscribers;
		
		/// <summary>
		/// AwakeThis copies this into indexed children and Bind uses it for field names, so
		/// changing it after Awake leaves them out of step.
		/// </summary>
		public int Index = 1;
		
		/// <summary>
		/// _balance is the latest model balance; _balanceDisplayed is what the text last showed,
		/// and stays behind during a win so the count-up starts from it.
		/// </summary>
		private long _balance;
		private long _balanceDisplayed;
		
		/// <summary>
		/// _pilotStatus is the state last sent to subscribers; _cacheStatus is the state to restore
		/// when a jackpot display ends.
		/// </summary>
		EPilotPlayerStateType _pilotStatus;
		EPilotPlayerStateType _cacheStatus;
		
		/// <summary>
		/// True while a jackpot display is on; status changes are then cached instead of applied.
		/// </summary>
		private bool _isCachingStatus;
		
		
		/// <summary>
		/// Each property reads this seat's field built from Index, so several seats can share one
		/// model.
		/// </summary>
		private long Balance => Model.GetLong(CommonUtils.Field(Index, "Balance"));
		private int Bet => Model.GetInt(CommonUtils.Field(Index, "Bet"));

		private PPilotBet PilotBet => Model.Get<PPilotBet>(CommonUtils.Field(Index, "PilotBet"));
		private string Currency => Model.GetString(CommonUtils.Field(Index, "Currency"));
		
		public RocketPlayerMobile()
		{
			// UnBind runs on destroy, releasing the handlers that StartThis binds.
			AddAwake(AwakeThis);
			AddStart(StartThis);
			AddDestroy(UnBind);
		}
		
		private void AwakeThis()
		{
			_playerStateSubscribers = GetComponentsInChildren<IPlayerStateSubscriber>(true).ToList();
			GetComponentsInChildren<IIndexed>(true).ForEach(component => { component.Index = Index; });
			
			// Visibility comes from the model field, not the argument, so passing false still
			// shows the stored state.
			OnErrorVisibleChanged(false);
			OnPlayerStatusChanged();
		}

		protected void StartThis()
		{
			// Binding comes before the first draws, so later changes are handled.
			Bind();
			
			OnBetChanged();
			OnBalanceChanged();
		
			
			AutoBind("OnFormatRefresh", OnFormatRefresh);
			AutoBind<PPilotEvent>("OnPilotEvent", OnPilotEvent);
		}

		protected void OnFormatRefresh()
		{
			OnBalanceChanged();
			Model.Refresh(CommonUtils.Field(Index, "BetIndex"));
		}
		protected void OnPilotEvent(PPilotEvent ev)
		{
			PilotEvent(ev);
		}
		
		public void OnPlayerStatusChanged()
		{
			var status = Model.Get(CommonUtils.Field(Index, "Status"), EPilotPlayerStateType.Empty);

			// During a jackpot display the newest status is only remembered; OnJackpotShowChanged
			// applies it when the display ends.
			if (_isCachingStatus)
			{
				_cacheStatus = status;
				return;
			}

			switch (status)
			{
				case EPilotPlayerStateType.Ready:
					// Ready passes hard, so subscribers receive it even when _pilotStatus is
					// already Ready.
					SetState(status, true);
					break;
				
				case EPilotPlayerStateType.Win:
					//NOTE: WIN STATE CALLS ONLY ONCE
					if (_pilotStatus != EPilotPlayerStateType.Win)
					{
						// The sequence itself later sets Status to WinInfo, and _pilotStatus is
						// Win by then, so a repeated Win does not restart it.
						ShowWinAnim();
					}
					break;

				default:
					SetState(status);
					break;
			}
		}
		
		public void ShowWinAnim()
		{
			var bet = PilotBet;
			
			// Without a winning bet, the animation is skipped and the seat falls back to Ready.
			if (bet == null || bet.Status != PPilotBetStatus.Win)
			{
				SetState(EPilotPlayerStateType.Ready);
				Log.Error($"Player {Index} win event fail. NULL={bet == null}, Status={bet?.Status}");
				return;
			}
			
			Model.EventManager.Invoke("OnSoundManagerPlay", new object[] {"you_win"});
			SetState(EPilotPlayerStateType.Win);
			
			// Stops OnBalanceChanged from updating the balance text during the count-up, while
			// _balanceDisplayed keeps the pre-win value.
			tBalance.BlockSetText = true;

			tKf.text = Text.Get("app.values.format.kf", (long)bet.Kf);
			tWin.text = GameUtils.GetFormattedValueString((long)bet.Win, Currency);
				
			float timeTextAnim = RocketCfg.GetTimeCounterFromValue(bet.Win);
			
			// After waits of 0.25 and 1 s, the status becomes WinInfo. After 1.5 s more, the text
			// resets to the old shown value and counts to the current balance over timeTextAnim,
			// and then text updates resume.
			Path = CPath
				.Create()
				.Wait(0.25f)
				.Wait(1f).Action(() =>
				{
					Model.Set(CommonUtils.Field(Index, "Status"), EPilotPlayerStateType.WinInfo);
				})
				.Wait(1.5f).Action(() =>
				{
					tBalanceAnim.SetHardText(_balanceDisplayed);
					tBalanceAnim.SetTextAnim(timeTextAnim, _balance, Currency, 0);
					_animBalanceBack.Play();
					tBalanceAnim.ColorAnim(timeTextAnim);
					// The three time arguments split the count-up 20/20/60; for example, 2 s gives
					// 0.4, 0.4 and 1.2 s.
					tBalanceAnim.ScaleAnim(timeTextAnim * 0.2f, timeTextAnim * 0.2f, timeTextAnim * 0.6f, 1.1f);
				})
				.Wait(timeTextAnim).Action(() =>
				{
					tBalance.BlockSetText = false;
					// Only now does the shown value catch up with the model balance.
					_balanceDisplayed = _balance;
				});
		}
		
		
		protected void OnBalanceChanged()
		{
			var balance = Balance;
			_balance = balance;
			
			// While a win blocks the text, _balanceDisplayed keeps the old value for the count-up
			// start.
			if (!tBalance.BlockSetText) 
				_balanceDisplayed = balance;

			tBalance.SetText(GameUtils.GetFormattedValueString(balance, Currency));
			// Zero or negative balances are drawn with alpha 0.8.
			tBalance.SetColor(balance > 0 ? Color.white : Color.white.SetA(0.8f));
		}
			
		protected void OnErrorChanged(string text)
		{
			// The word PILOT in error text is shown as ROCKET.
			tError.text = text.Replace("PILOT", "ROCKET");
		}

		protected void OnErrorVisibleChanged(bool errorVisible)
		{
			goError.SetActive(Model.GetBool($"P{Index}ErrorVisible"));
		}

		private void OnPilotBetChanged()
		{
			var bet = PilotBet;
			if (bet != null)
			{
				Log.Info($"ui player {Index} BET={bet}");
			}
		}

		private void OnBetChanged()
		{
			tBet.text = GameUtils.GetFormattedValueString(Bet, Currency);
		}

		private void OnBetAnim()
		{
			_animBetBack.Play();
		}

		void SetState(EPilotPlayerStateType playerState, bool hard = false)
		{
			// Non-hard calls skip repeats, so subscribers hear only real changes.
			if(!hard && _pilotStatus == playerState)
				return;

			_pilotStatus = playerState;
			_playerStateSubscribers.ForEach(p => p.SetState(_pilotStatus));
		}

		private void OnJackpotShowChanged(bool show)
		{
			// A status cached during the display goes straight to SetState on hide, so a Win
			// arriving meanwhile does not run ShowWinAnim.
			_isCachingStatus = show;
			if (show)
			{
				// Saved so that hiding with no new status returns to the state before Jp.
				_cacheStatus = _pilotStatus;
				SetState(EPilotPlayerStateType.Jp);
			}
			else
			{
				SetState(_cacheStatus);
			}
		}
		
		#region Events

		/// <summary>
		/// Only parts whose Place equals this seat's Index open popups; one event can carry
		/// balance, jackpot and final-bonus parts, and each matching one is shown.
		/// </summary>
		private void PilotEvent(PPilotEvent ev)
		{
			//transfer balance event:
			if (ev.BalanceEvent != null && (long)ev.BalanceEvent.Place == Index)
			{
				// A positive amount is a cash-in and a negative one a cash-out shown as its
				// absolute value; zero shows nothing.
				long val = ev.BalanceEvent.Amount;
				if (val > 0)
				{
					popups.Show(EGameEventType.CashIn, Text.Get("app.game.cash_in"), ev.BalanceEvent.Amount, "cash_in");
				}
				else if (val < 0)
				{
					popups.Show(EGameEventType.CashOut, Text.Get("app.game.cash_out"), Math.Abs(ev.BalanceEvent.Amount), "cash_out");
				}
			}

			if (ev.JackpotEvent != null && (long)ev.JackpotEvent.Place == Index)
			{
				PPilotEventJackpot data = ev.JackpotEvent;
				popups.Show(EGameEventType.Jackpot, data.Jackpot.JackpotName, data.Amount, "jackpot");
			}

			if (ev.FinalBonus != null && (long)ev.FinalBonus.Place == Index)
			{
				PPilotEventFinalBonus data = ev.FinalBonus;
				popups.Show(EGameEventType.FinalBonus, Text.Get("app.game.final_bonus"), data.Amount, "final_bonus");
			}
		}

		#endregion
		
		#region Bind / UnBind

		/// <summary>
		/// UnBind must mirror this list exactly, so that destruction removes every handler.
		/// </summary>
		protected virtual void Bind()
		{
			Model.EventManager.Bind(Constants.OnChanged(CommonUtils.Field(Index, "Status")), OnPlayerStatusChanged);
			Model.EventManager.Bind(Constants.OnChanged(CommonUtils.Field(Index, "PilotBet")), OnPilotBetChanged);
			Model.EventManager.Bind(Constants.OnChanged(CommonUtils.Field(Index, "Balance")), OnBalanceChanged);
			Model.EventManager.Bind(Constants.OnChanged(CommonUtils.Field(Index, "Bet")), OnBetChanged);
			
			Model.EventManager.Bind<bool>(Constants.OnChanged(CommonUtils.Field(Index, "JackpotShow")), OnJackpotShowChanged);
			Model.EventManager.Bind<string>(Constants.OnChanged(CommonUtils.Field(Index, "Error")), OnErrorChanged);
			Model.EventManager.Bind<bool>(Constants.OnChanged(CommonUtils.Field(Index, "ErrorVisible")), OnErrorVisibleChanged);
			
			// A plain event name for this seat, not a field change event.
			Model.EventManager.Bind(CommonUtils.Field(Index, "OnBetAnim"), OnBetAnim);
		}

		protected virtual void UnBind()
		{
			Model.EventManager.UnBind(Constants.OnChanged(CommonUtils.Field(Index, "Status")), OnPlayerStatusChanged);
			Model.EventManager.UnBind(Constants.OnChanged(CommonUtils.Field(Index, "PilotBet")), OnPilotBetChanged);
			Model.EventManager.UnBind(Constants.OnChanged(CommonUtils.Field(Index, "Balance")), OnBalanceChanged);
			Model.EventManager.UnBind(Constants.OnChanged(CommonUtils.Field(Index, "Bet")), OnBetChanged);
			
			Model.EventManager.UnBind<bool>(Constants.OnChanged(CommonUtils.Field(Index, "JackpotShow")), OnJackpotShowChanged);
			Model.EventManager.UnBind<string>(Constants.OnChanged(CommonUtils.Field(Index, "Error")), OnErrorChanged);
			Model.EventManager.UnBind<bool>(Constants.OnChanged(CommonUtils.Field(Index, "ErrorVisible")), OnErrorVisibleChanged);
			
			Model.EventManager.UnBind(CommonUtils.Field(Index, "OnBetAnim"), OnBetAnim);
		}

		/// <summary>
		/// These base hooks do nothing here; state reaches subscribers through
		/// OnPlayerStatusChanged.
		/// </summary>
		protected override void SetBetStatus()
		{

		}

		protected override void SetPlayStatus()
		{

		}

		protected override void SetLoseStatus()
		{

		}

		#endregion
	}
}
