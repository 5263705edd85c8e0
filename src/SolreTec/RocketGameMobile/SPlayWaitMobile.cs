/*
 * Holds the mobile player's state machine and two jackpot display widgets. RocketPlayerFsmMobile
 * builds one player machine with index 1, publishes it in the model and schedules its start at
 * Init. It advances the machine each frame and forwards bet-up, bet-down and main-button clicks as
 * OnBtn events. The player states share a set of model flags for the main and bet buttons: Ready
 * adjusts and places a bet, Bet cancels it, Play takes it, TakeWait sends the take with retries
 * and routes by the reply, and Wait sits out the round. The jackpot classes show either a bar or a
 * placeholder, and scroll the bar back and forth when it overflows its parent.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Utils;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;

using RocketGame.FsmPlayer;

using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.CubeGames;

using SolreTec.RocketGame.InternalRocket;
using System;
using System.Collections.Generic;
using System.Linq;
using RocketGame;
using SolreTec.Common.Device;
using UniRx;
using UnityEngine;

namespace SolreTec.RocketGameMobile
{
	public abstract class AStatePlayerBaseRocketMobile: AStatePlayerBaseRocket
	{
        /// <summary>
        /// Each state instance gets its own device with PlayerIndex 1. It is passed with OnManDrop
        /// when a take is confirmed.
        /// </summary>
        public APlayerDevice PlayerDeviceCustom { get; private set; } = new APlayerDevice() { PlayerIndex = 1 };

		public AStatePlayerBaseRocketMobile(int playerIndex): base(playerIndex)
		{
		}

		public void UpdateBetButtonsAvailable()
		{
			// Up is enabled below the last bet step and down above the first. For example, with 4
			// steps and index 3, up is off and down is on.
			Model.Set("BtnBetUpEnable", BetIndex < BetArray.Length - 1);
			Model.Set("BtnBetDownEnable", BetIndex > 0);
		}

		public void UpdateMainButtonAvailable()
		{
			// An equal balance and bet still enable the button.
			SetActiveMainButton(BalanceReal >= Bet);
		}

		public void DisableBetButtonsAvailable()
		{
			Model.Set("BtnBetUpEnable", false);
			Model.Set("BtnBetDownEnable", false);
		}

		public void SetMainButtonText(string text)
		{
			Model.Set("MainButtonText", text);
		}

		public void SetActiveMainButton(bool active)
		{
			Model.Set("BtnMainButtonEnable", active);
		}
    }

	public class SBetMobile: AStatePlayerBaseRocketMobile
	{
        public override string StateName => "Bet";

        public SBetMobile(int playerIndex): base(playerIndex)
		{
			AddEnter(Enter);
			AddExit(Exit);

			Bind<string>("OnBtn", OnBtn);
		}

		/// <summary>
		/// While a placed bet waits for the round to start, the main button is an active Cancel.
		/// </summary>
		public void Enter()
		{
			Status = EPilotPlayerStateType.WaitPlay;

			SetMainButtonText(Text.Get("app.rocket_mobile.btn.cancel"));
			SetActiveMainButton(true);
		}

		public void OnBtn(string btn)
		{
			if(btn == "MainButton")
			{
				Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
				Parent.Change("BetCancel");
			}
		}

		public void Exit()
		{
			// Leaving restores the Play caption but disables the button; the next state's Enter
			// decides whether to enable it again.
			SetMainButtonText(Text.Get("app.rocket_mobile.btn.play"));
			SetActiveMainButton(false);
		}

		protected override void SetLoseState()
		{
			Parent.Change("Lose");
		}

		protected override void SetPlayState()
		{
			Parent.Change("Play");
		}
	}

	public class SPlayMobile: AStatePlayerBaseRocketMobile
	{
        public override string StateName => "Play";

        public SPlayMobile(int playerIndex): base(playerIndex)
		{
			AddEnter(Enter);
			AddExit(Exit);

			Bind<string>("OnBtn", OnBtn);
		}

		/// <summary>
		/// During flight the main button takes the bet. The lobby button stays disabled until Exit
		/// re-enables it.
		/// </summary>
		public void Enter()
		{
			Status = EPilotPlayerStateType.Play;

			SetMainButtonText(Text.Get("app.rocket_mobile.btn.play"));
			SetActiveMainButton(true);

			Model.Set("BtnLobbyButtonEnable", false);
			Settings.Model.Set("TextGrabEnable", true);
		}

		public void OnBtn(string btn)
		{
			if(btn == "MainButton")
			{
				Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
				// TakeWait needs PilotBet to be set; without it, TakeWait sends control straight
				// back to Play.
				Parent.Change("TakeWait");
			}
		}

		public void Exit()
		{
			Model.Set("BtnLobbyButtonEnable", true);
			Settings.Model.Set("TextGrabEnable", false);
            SetActiveMainButton(false);
		}

		protected override void SetLoseState()
		{
			Parent.Change("Lose");
		}

		/// <summary>
		/// A new betting phase during Play returns this player to Ready.
		/// </summary>
		protected override void SetBetState()
		{
			Parent.Change("Ready");
		}
	}

	public class SPReadyMobile: AStatePlayerBaseRocketMobile
	{
        public override string StateName => "Ready";

        public SPReadyMobile(int playerIndex): base(playerIndex)
		{
			AddEnter(Enter);
			AddExit(ExitThis);

			// Rechecking on a loop keeps the buttons in step with balance changes that arrive
			// without a button press.
			AddLoop(RefreshButtons, 0.5f, 0.1f);

			Bind<string>("OnBtn", OnBtn);
			Bind<PPilotBet>("OnPlayerBetRefresh", OnPlayerBetRefresh);
		}

		public void Enter()
		{
            Model.Set("BtnLobbyButtonEnable", true);
            Status = EPilotPlayerStateType.Ready;
			// Clearing PilotBet marks that this player has no active bet while in Ready.
			PilotBet = null;

			Settings.Invoke(Event("HidePlayerBet"));

			SetMainButtonText(Text.Get("app.rocket_mobile.btn.play"));

			// This runs before the availability updates, so any change it makes to the bet is
			// reflected in the buttons.
			CheckBetDegradation();

			UpdateMainButtonAvailable();
			UpdateBetButtonsAvailable();
		}

		/// <summary>
		/// A bet for this player that arrives while in Ready is adopted, and the state jumps to
		/// Play so that bet can still be taken.
		/// </summary>
		public void OnPlayerBetRefresh(PPilotBet bet)
		{
			Log.Warn($"Found un-status bet {bet}");
			PilotBet = bet;
			Parent.Change("Play");
		}

		public void OnBtn(string btn)
		{
			if(btn == "MainButton")
			{
				Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");

				// With too little balance, handling stops here: the lobby button stays enabled and
				// the state does not change.
				if(!CheckAvailableBalance(Bet, "Balance"))
					return;

				Model.Set("BtnLobbyButtonEnable", false);

				Parent.Change("BetWait");
			} else
			if(btn == "BetUp")
			{
				Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
				Model.EventManager.Invoke(Common.CommonUtils.Field(PlayerIndex, "OnBetAnim"));
				// BetIndex stays in range through the enable flags, which are refreshed just
				// below.
				BetIndex++;

				UpdateMainButtonAvailable();
				UpdateBetButtonsAvailable();
			} else
			if(btn == "BetDown")
			{
				Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
				Model.EventManager.Invoke(Common.CommonUtils.Field(PlayerIndex, "OnBetAnim"));
				BetIndex--;

				UpdateMainButtonAvailable();
				UpdateBetButtonsAvailable();
			}
		}

		protected void ExitThis()
		{
			DisableBetButtonsAvailable();
			SetActiveMainButton(false);
		}

		protected override void SetLoseState()
		{
			// A lost round and a started round both send this player to Wait, because no bet was
			// placed for that round.
			Parent.Change("Wait");
		}

		protected override void SetPlayState()
		{
			Parent.Change("Wait");
		}

		private void RefreshButtons()
		{
			UpdateMainButtonAvailable();
			UpdateBetButtonsAvailable();
		}
	}

	public class STakeWaitMobile: AStatePlayerBaseRocketMobile
	{
		/// <summary>
		/// Disposing this subscription on disconnect drops the pending take reply.
		/// </summary>
		private IDisposable _requestTake;
		/// <summary>
		/// A pending delayed action, either a 0.2 s retry of TakeBet or a 5 s return after
		/// WrongBetState. CheckTake advances it.
		/// </summary>
		private CPath _path;
		/// <summary>
		/// Makes ApplyPlayerBet act only once, even if both the reply and CheckPilotBet find the
		/// win.
		/// </summary>
		private bool _takeConfirmed;

        public override string StateName => "TakeWait";

        public STakeWaitMobile(int playerIndex): base(playerIndex)
		{
			AddEnter(Enter);
			// The 0.1 passed to DoUpdate in CheckTake matches this loop's 0.1. CheckPilotBet polls
			// the shared bet list as a second path to a win.
			AddLoop(CheckTake, 0.1f);
			AddLoop(CheckPilotBet, 0.5f, 1f);

			Bind("OnDisconnect", OnDisconnect);
		}

		public void Enter()
		{
			if(PilotBet == null)
            {
				Log.Error("Current BET IS NULL!");
				Parent.Change("Play");
				return;
			}

			// This is reset on each entry so that a confirmation from an earlier take does not
			// block this one.
			_takeConfirmed = false;
			TakeBet();
		}

		public void OnDisconnect()
		{
			_requestTake?.Dispose();
		}

		public void CheckTake()
		{
			_path?.DoUpdate(0.1f);
		}

		private void TakeBet()
		{
            try
            {
                TakeBetRequest();
            }
            catch(Exception err)
            {
                Log.Error(err);
                // A synchronous failure, such as no connection, schedules another attempt after
                // 0.2 s. This repeats for as long as CheckTake advances the path.
                _path = CPath.Create().Wait(0.2f).Action(TakeBet);
            }
		}

		private void TakeBetRequest()
		{
			// Throwing here lets TakeBet catch the error and schedule the retry.
			if(!GameClient.Instance.Connected)
				throw new Exception("TakeBet Error: [GamePilotClient is not connected]");

			org.ElvoMex.Core.Log.Info($"<color=blue>Start take bet</color> [{PlayerIndex.ToString()}]... {PilotBet}, player balance=[{BalanceReal}]");

			// The take carries the bet's place and id together with the current state's value and
			// tick.
			_requestTake = RocketGameClient.Instance.Request(new PPilotGameRequest()
            {
				Take = new PPilotTake()
				{
					Place = PilotBet.Place,
					Id = PilotBet.Id,
					Value = State.Value,
					Tick = State.Tick
				}
			}, null, true)
			.OnErrorRetry(
				(Exception error) =>
				{
					Log.Error($"Take Error, [P:{PlayerIndex}], {error}");
					// Other errors are retried up to 10 times, 250 ms apart. A server status error
					// or a disconnect is rethrown, which ends the retries and reaches the error
					// callback below.
					if(error is org.ElvoMex.Tools.Internal.GameTcpException<PPilotStatus>
						|| error is org.ElvoMex.Tools.Internal.DisconnectException)
					{
						throw error;
					}
				},
				10,
				System.TimeSpan.FromMilliseconds(250)
			)
			.ObserveOnMainThread()
			.Subscribe((PClientResponse res) =>
			{
				// A reply with a bet confirms the take. Without one, a Win game state counts as
				// Lose; otherwise the player goes to Wait while the round flies, or to Ready.
				if (res.Pilot.Bet != null)
                {
					ApplyPlayerBet(res.Pilot.Bet);
				}
				else
				{
					if (res.Pilot.State.GameState == PEventGameState.Win)
                    {
						Parent.Change("Lose");
					}
					else
                    {
						Parent.Change(ReturnStateAfterTake());
					}
				}
			},
			(Exception err) => 
			{
				Log.Error($"Take Error {err}");
				if (err is org.ElvoMex.Tools.Internal.GameTcpException<PPilotStatus> ex)
				{
					switch (ex.Status)
					{
						// WrongState loses. WrongBetState starts the 5 s return at most once, not
						// while one is already running, and checks the shared bets at once. Any
						// other status or error returns via ReturnState.
						case PPilotStatus.WrongState:
                            Parent.Change("Lose");
							break;
						case PPilotStatus.WrongBetState:
							if (!(_path?.IsPlaying ?? false))
							{
								_path = CPath.Create().Wait(5f).Action(() =>
								{
									OnDisconnect();
									Parent.Change(ReturnStateAfterTake());
								});
							}
							CheckPilotBet();
							break;
						default:
							Parent.Change(ReturnState());
							break;
					}
				}
				else
				{
					Parent.Change(ReturnState());
				}
			});
		}

		private void ApplyPlayerBet(PPilotBet bet)
		{
			if (_takeConfirmed)
				return;

			_takeConfirmed = true;

			PilotBet = bet;

			org.ElvoMex.Core.Log.Info("<color=green>confirm take bet</color> [" + PlayerIndex.ToString() + "], bet kf [" + bet.Kf.ToString() + "]");
			Model.EventManager.Invoke("OnLogAction", PlayerIndex, Common.GameComponents.Stats.BetStatus.Win, State.Id, bet, 1.35f);

			// A confirmed bet for another place counts as Lose for this player.
			if (bet.Place != PlayerIndex)
			{
				Parent.Change("Lose");
				return;
			}

            // OnManDrop receives the win amount and this state's device.
            Settings.Invoke("OnManDrop", bet.Win, "", PlayerDeviceCustom);

            Parent.Change("Take");
        }

		/// <summary>
		/// A Bet phase returns to Ready, a Play phase to Play, and any other phase to Lose.
		/// </summary>
		protected override string ReturnState()
		{
			switch (State.GameState)
			{
				case PEventGameState.Bet:
					return "Ready";
				case PEventGameState.Play:
					return "Play";
				default:
					return "Lose";
			}
		}

		/// <summary>
		/// After an unconfirmed take, a round that is still flying goes to Wait; any other phase
		/// goes to Ready.
		/// </summary>
		protected string ReturnStateAfterTake()
		{
			if (State.GameState == PEventGameState.Play)
				return "Wait";

			return "Ready";
		}

        private void CheckPilotBet()
        {
            // Matches this player's current bet by place and id in the shared list. A missing list
            // is treated as empty.
            var bet = Settings.Model.GetList<PPilotBet>("PilotPlayerBets", new List<PPilotBet>()).FirstOrDefault(b => b.Place == PlayerIndex && PilotBet.Id == b.Id);
            // A bet is applied only outside the Bet phase and only with a positive win. The
            // pending request is disposed first so its reply cannot act as well.
            if (bet != null && State.GameState != PEventGameState.Bet && bet.Win > 0)
            {
                Log.Warn($"Found unhandled win bet [p:{PlayerIndex}] [bet:{bet}]");
                OnDisconnect();
                ApplyPlayerBet(bet);
            }
        }
    }

    public class SWaitMobile: AStatePlayerBaseRocketMobile
	{
        public override string StateName => "Wait";

        public SWaitMobile(int playerIndex): base(playerIndex)
		{
			AddEnter(EnterThis);
			AddExit(ExitThis);

			Bind<string>("OnBtn", OnBtn);
			Bind<PPilotBet>("OnPlayerBetRefresh", OnPlayerBetRefresh);
		}

		/// <summary>
		/// While in Wait, bet steps can still be adjusted, but the main button stays off until the
		/// next betting phase.
		/// </summary>
		protected void EnterThis()
		{
			Status = EPilotPlayerStateType.Empty;
			Model.Set("BtnLobbyButtonEnable", true);

			SetMainButtonText(Text.Get("app.rocket_mobile.btn.wait"));
			SetActiveMainButton(false);
			UpdateBetButtonsAvailable();
		}

		public void OnBtn(string btn)
		{
			if(btn == "BetUp")
			{
				Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
				Model.EventManager.Invoke(Common.CommonUtils.Field(PlayerIndex, "OnBetAnim"));
				BetIndex++;

				UpdateBetButtonsAvailable();
			} else
			if(btn == "BetDown")
			{
				Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
				Model.EventManager.Invoke(Common.CommonUtils.Field(PlayerIndex, "OnBetAnim"));
				BetIndex--;

				UpdateBetButtonsAvailable();
			}
		}

		public void OnPlayerBetRefresh(PPilotBet bet)
		{
			// A stray bet is adopted only while IsNeedCheckBetOnWait is set. ExitThis clears the
			// flag, so it applies to a single visit.
			if(!IsNeedCheckBetOnWait)
				return;

			Log.Warn($"Found un-status bet {bet}");
			PilotBet = bet;
			Parent.Change("Play");
		}

		public void ExitThis()
		{
			IsNeedCheckBetOnWait = false;
			DisableBetButtonsAvailable();
		}

		protected override void SetBetState()
		{
			Parent.Change("Ready");
		}
	}

	public class MobileJackpotEmptySpace: Binder
	{
        [SerializeField]
		private GameObject _emptySpace = default;

        [SerializeField]
		private GameObject _jpBar = default;

		public MobileJackpotEmptySpace()
		{
			AddStart(StartThis);
		}

		private void StartThis()
		{
			UpdateList();

			AutoBind(Constants.OnChanged("Jackpots"), UpdateList);
		}

		private void UpdateList()
		{
			// Exactly one object is active: the bar for one or more jackpots, or the placeholder
			// for none. A missing list counts as empty.
			List<PEventJackpot> lookList = Model.Get("Jackpots", new List<PEventJackpot>());
			_jpBar.SetActive(lookList.Count > 0);
			_emptySpace.SetActive(lookList.Count == 0);
		}

		private void SetTest(bool isHaveJp)
        {
			_jpBar.SetActive(isHaveJp);
			_emptySpace.SetActive(!isHaveJp);
		}
	}

	public class MobileJackpotScroller: Binder
	{
        [SerializeField]
        private UnityEngine.UI.GridLayoutGroup _gridLayout = default;

        [SerializeField]
        private RectTransform _containerRect = default;

        [SerializeField]
        private RectTransform _parentRect = default;

        [SerializeField]
		private float _scrollSpeed = 50;

        [SerializeField]
		private float _delayOnChangeDirection = 0.5f;

        private int _totalItems;
        private bool _scrollActive;
        private float _direction = 1;
        /// <summary>
        /// x is the leftmost local offset and y the rightmost.
        /// </summary>
        private Vector2 _scrollRangeOffsetX;

        /// <summary>
        /// Runs from -1 to 1 and is mapped linearly onto _scrollRangeOffsetX.
        /// </summary>
        private float _currentPosRate;

        /// <summary>
        /// Holds the widget still for 0.5 s before the first scroll. At each end it is set to
        /// _delayOnChangeDirection.
        /// </summary>
        private float _delay = 0.5f;

        public MobileJackpotScroller()
		{
			AddStart(StartThis);

			AddUpdate(UpdateThis);
		}

		private void StartThis()
		{
			UpdateList();

			AutoBind(Constants.OnChanged("Jackpots"), UpdateList);
		}

        protected void UpdateThis()
        {
            // While a delay is pending, movement pauses.
            if (_delay > 0)
            {
                _delay -= Time.deltaTime;
                return;
            }

            if (!_scrollActive)
                return;

            // Direction flips only after the rate passes an end, so the last step can carry it
            // slightly beyond ±1. Lerp clamps the drawn position to the range.
            if (_currentPosRate > 1 && _direction > 0)
            {
                _delay = _delayOnChangeDirection;
                _direction = -1;
                return;
            }

            if (_currentPosRate < -1 && _direction < 0)
            {
                _delay = _delayOnChangeDirection;
                _direction = 1;
                return;
            }

            _currentPosRate += _scrollSpeed * Time.deltaTime * _direction;

            Vector3 newPos = _containerRect.localPosition;
            // (rate + 1) / 2 maps -1..1 to 0..1. For example, with a range of -110..110, a rate of
            // 0 puts x at 0.
            newPos.x = Mathf.Lerp(_scrollRangeOffsetX.x, _scrollRangeOffsetX.y, (_currentPosRate + 1) / 2);
            _containerRect.localPosition = newPos;
        }

        private void UpdateList()
		{
			List<PEventJackpot> lookList = Model.Get("Jackpots", new List<PEventJackpot>());
			_totalItems = lookList.Count;

			UpdateLayout();
		}

		private void UpdateLayout()
		{
			// The grid uses two constraint lines for three or more jackpots, and one otherwise.
			_gridLayout.constraintCount = _totalItems > 2 ? 2 : 1;

			// Items pair up, two per column. For example, 5 jackpots with 200-wide cells and 20
			// spacing give 3 columns and a width of 3·200 + 2·20 = 640; in a 500-wide parent that
			// overflows by 140.
			int rowsTotal = Mathf.CeilToInt(_totalItems / 2.0f);
			float containerTotalWidth = _gridLayout.cellSize.x * rowsTotal + _gridLayout.spacing.x * (rowsTotal - 1);

			float containerDiffWidth = containerTotalWidth - _parentRect.rect.width;

			// If the content fits, scrolling stops and the container recenters.
			if (containerDiffWidth <= 0)
            {
				ResetAndStop();
				return;
			}

			float spaceBetweenColumns = _gridLayout.cellSize.x + _gridLayout.spacing.x;
			
			// In the example, a column is 220 and 140 > 110, so itemForSkip = 1 and the range is
			// ±110. A smaller overflow scrolls by ±half of it.
			if(containerDiffWidth > (spaceBetweenColumns / 2))
            {
                int itemForSkip = rowsTotal - 2; // will be calc center of 2 items
                _scrollRangeOffsetX = new Vector2(- (itemForSkip * spaceBetweenColumns / 2), (itemForSkip * spaceBetweenColumns / 2));
			} else
            {
				_scrollRangeOffsetX = new Vector2(-(containerDiffWidth / 2), (containerDiffWidth / 2));
			}

			StartScroll();
		}

		private void ResetAndStop()
        {
            if (_scrollActive)
            {
                _scrollActive = false;
                _containerRect.localPosition = Vector2.zero;
            }
		}

		/// <summary>
		/// The position resets only when scrolling switches from inactive to active. A jackpot
		/// update while already scrolling changes only the range and keeps the current rate.
		/// </summary>
		private void StartScroll()
        {
            if (!_scrollActive)
            {
                _scrollActive = true;
                _containerRect.localPosition = Vector2.zero;
            }
        }
	}

	public class RocketPlayerFsmMobile: Binder
    {
        private FSM _fsm;

        public RocketPlayerFsmMobile()
		{
			AddStart(StartThis);
		}

		private void StartThis()
		{
			// The mobile client runs a single player, with index 1.
			Model.Set("PlayersCount", 1);

			InitFsm(1);

			Bind();
		}		

		/// <summary>
		/// Advances the player machine each frame by the frame's delta time. The machine is null
		/// until StartThis creates it.
		/// </summary>
		protected override void Update()
		{
			base.Update();

			_fsm?.DoUpdate(UnityEngine.Time.deltaTime);
		}

		private void Bind()
		{
			AutoBind("OnBetDownClick", OnBetDownClick);
			AutoBind("OnBetUpClick", OnBetUpClick);
			AutoBind("OnMainButtonClick", OnMainButtonClick);
		}

		protected virtual void InitFsm(int playerIndex)
		{
			// The machine is added to any machines already in playerfsms rather than replacing
			// them. It is also stored under player_1_fsm.
			List<FSM> list = Model.GetList<FSM>("playerfsms", new List<FSM>());
			_fsm = CreatePlayerFsm(playerIndex);
			_fsm.Name = $"Player{playerIndex}";
			list.Add(_fsm);
			Model.Set($"player_{playerIndex}_fsm", _fsm);
			Model.SilentSet("playerfsms", list);
			Model.Refresh("playerfsms");
			// Starting at Init is deferred through Path instead of running inside StartThis.
			Path = CPath.Create().Action(StartFsm);
		}

		protected virtual void StartFsm()
		{
			_fsm.Start("Init");
		}

		protected FSM CreatePlayerFsm(int playerIndex)
		{
			// The state names used in the Parent.Change calls above resolve among the states
			// registered here.
			FSM fsm = new FSM();
			fsm.Add(new SPInit(playerIndex));
			fsm.Add(new SPReadyMobile(playerIndex));
			fsm.Add(new SWaitMobile(playerIndex));
			fsm.Add(new SBetWait(playerIndex));
			fsm.Add(new SBetMobile(playerIndex));
			fsm.Add(new SCancelBet(playerIndex));
			fsm.Add(new SPlayMobile(playerIndex));
			fsm.Add(new STakeWaitMobile(playerIndex));
			fsm.Add(new STakeWin(playerIndex));
			fsm.Add(new SLose(playerIndex));
			fsm.Add(new SError(playerIndex));
			return fsm;
		}

		private void OnBetDownClick()
        {
			// The active state's OnBtn handles these names: Ready handles all three, Wait only the
			// bet steps, and Bet and Play only MainButton.
			_fsm.Invoke("OnBtn", "BetDown");
		}

		private void OnBetUpClick()
		{
			_fsm.Invoke("OnBtn", "BetUp");
		}

		private void OnMainButtonClick()
		{
			_fsm.Invoke("OnBtn", "MainButton");
		}
    }
}
