/*
 * Runs the mobile lobby as FSM states that share one model. Init restores saved referrers, picks
 * the current one and asks the server for a PIN. Ready shows the main window and keeps that PIN
 * fresh. ScanQr and ScanQrRequiring get a referrer from a QR code or wait for one to appear.
 * AllBalances and BalanceChangedMessage let the player switch between referrer balances. States
 * reach the UI only through model keys and bound events, move between each other with
 * Parent.Change by state name, and share the current referrer through ReferrerUtils.ReferrerId.
 */
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.SystemSrc;
using SolreTec.RocketGameMobile._SRC.MobileLobby;
using ZalmeNo.Internal.Proto.CubeGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using VoxelBusters.PermissionsKit;

namespace SolreTec.RocketGameMobile.Lobby
{
	/// <summary>
	/// Base for every lobby state, so each one binds OnReferrerChanged in its constructor.
	/// </summary>
	public abstract class BaseStateLobbyM : FSMState
	{
		protected BaseStateLobbyM()
		{
			AddLoop(CheckFlags);
			this.Bind<long>("OnReferrerChanged", OnReferrerChanged);
		}

		/// <summary>
		/// Setting the OTP also rewrites PinCode, so the shown PIN always matches the stored OTP; a
		/// null OTP or empty code shows a dash placeholder.
		/// </summary>
		protected PMobileOTP MobileOtp
		{
			get => Model.Get<PMobileOTP>("MobileOtp", null);
			set
			{
				Model.Set("MobileOtp", value);
				Model.Set("PinCode", value == null || string.IsNullOrEmpty(value.Code) ? "-----" : value.Code);
			}
		}

		protected List<PBalance> AllBalances
		{
			get => Model.GetList<PBalance>("AllBalances", new List<PBalance>());
			set => Model.Set("AllBalances", value);
		}

		protected void CheckFlags()
		{
		}

		/// <summary>
		/// The current scene name is stored under ReturnGameScene before switching, so it stays
		/// readable in GlobalModel after the Disconnect scene loads.
		/// </summary>
		protected void GoToDisconnect()
		{
			GlobalModel.Set("ReturnGameScene", SceneManager.GetActiveScene().name);
			SceneLogger.ChangeScene("Disconnect");
		}

		/// <summary>
		/// Counts balances with a non-zero referrer that either hold money or belong to the current
		/// referrer. For example, with current referrer 5 at value 0, referrer 7 at value 10 and
		/// referrer 0 at value 50, the count is 2 (5 and 7), so the result is true.
		/// </summary>
		protected bool IsShowAllBalance => AllBalances.Count((b) => (b.Value > 0 || (long)b.Referrer == ReferrerUtils.ReferrerId) && b.Referrer != 0) > 1;

		/// <summary>
		/// Ready overrides this to also refresh the PIN for the new referrer.
		/// </summary>
		protected virtual void OnReferrerChanged(long refId)
		{
			ReferrerUtils.ReferrerId = refId;
			Parent.Change("BalanceChangedMessage");
		}
	}

	public class SAllBalancesLobbyM : BaseStateLobbyM
	{
		public override string StateName => "AllBalances";

		public SAllBalancesLobbyM()
		{
			AddEnter(Enter);
			AddExit(Exit);
			this.Bind<string>("OnBtn", OnBtn);
			this.Bind<long>("OnBalanceItemClick", OnBalanceItemClick);
		}

		private void Enter()
		{
			Model.Set("WindowBalances", true);
		}

		private void OnBtn(string btn)
		{
			if (btn == "Close")
				Parent.Change("Ready");
		}

		/// <summary>
		/// Picking a row makes its referrer current and returns straight to Ready, without the
		/// message state that OnReferrerChanged would show.
		/// </summary>
		private void OnBalanceItemClick(long referrerId)
		{
			Log.Info("Select referrerId: " + referrerId);
			ReferrerUtils.ReferrerId = referrerId;
			Parent.Change("Ready");
		}

		private void Exit()
		{
			Model.Set("WindowBalances", false);
		}
	}

	public class SBalanceChangedMessageLobbyM : BaseStateLobbyM
	{
		public override string StateName => "BalanceChangedMessage";

		public SBalanceChangedMessageLobbyM()
		{
			AddEnter(Enter);
			AddExit(Exit);
			this.Bind<string>("OnBtn", OnBtn);
		}

		private void Enter()
		{
			Model.Set("BalanceChangeMessageText",
				org.ElvoMex.Core.Translation.Text.Get(IsShowAllBalance
					? "app.rocket_mobile.lobby.change_balance_message"
					: "app.rocket_mobile.lobby.change_balance_message_simple"));

			Model.Set("BalanceChangedMessage", true);
		}

		private void OnBtn(string btn)
		{
			if (btn == "Close" || btn == "Ok")
				Parent.Change("Ready");
		}

		private void Exit()
		{
			Model.Set("BalanceChangedMessage", false);
		}
	}

	public class SInitLobbyM : BaseStateLobbyM
	{
		/// <summary>
		/// Gate for the RequestInfo loop: true while a request is pending or already answered with
		/// an OTP, false when a retry is allowed.
		/// </summary>
		protected bool InfoRequested;

		public override string StateName => "Init";

		private bool IsFirstLoad
		{
			get => GlobalModel.GetBool("IsFirstLoad", true);
			set => GlobalModel.Set("IsFirstLoad", value);
		}

		public SInitLobbyM()
		{
			AddEnter(Enter);
			AddExit(ExitThis);

			// Init returns while IsFirstLoad is true. So on the app's first load the request
			// starts from InitFirst, and on later loads, where InitFirst returns early, it starts
			// from Init.
			AddOne(Init, 1.5f);
			AddOne(InitFirst, 3f);
			AddOne(CheckConnection, 10f);
			AddLoop(RequestInfo, 1f, 0.9f);
		}

		public void Enter()
		{
			// Set first so the RequestInfo loop sends nothing before Init has settled the
			// referrer.
			InfoRequested = true;
			Model.Set("LoadingWindow", true);
			Model.Set("PinCode", "----");
			if (GameClient.Instance.Token == null)
				Log.Error("Token = null");

			ReferrerUtils.ReferrerIds = DataSaver.Load<List<long>>("ReferrerAllIds");
			ReferrerUtils.ReferrerId = DataSaver.Load<long>("ReferrerIdLast");
			StellarConfig.Instance.ResetFlags();
		}

		public void InitFirst()
		{
			if (!IsFirstLoad)
				return;

			IsFirstLoad = false;

			var fromInstall = GlobalModel.GetLong("ReferrerIdInstall", 0L);
			var fromLink = GlobalModel.GetLong("ReferrerIdDeepLink", 0L);
			// A deep-link referrer always wins, then a saved one, then the install referrer. For
			// example, saved 0, install 42 and link 0 give 42, while link 7 gives 7 whatever was
			// saved.
			if (fromLink != 0)
				ReferrerUtils.ReferrerId = fromLink;
			else if (ReferrerUtils.ReferrerId == 0 && fromInstall != 0)
				ReferrerUtils.ReferrerId = fromInstall;

			Init();
		}

		private void Init()
		{
			if (IsFirstLoad)
				return;

			if (ReferrerUtils.ReferrerId == 0)
			{
				Log.Warn("REFERRER ID IS 0");
				GlobalModel.Set("LocalServerEnable", true);
			}

			// Clears the gate set in Enter and sends the first request at once instead of waiting
			// for the loop.
			InfoRequested = false;
			RequestInfo();
		}

		private void CheckConnection()
		{
			if (!GameClient.Instance.Connected)
				GoToDisconnect();
		}

		public void RequestInfo()
		{
			if (InfoRequested || !GameClient.Instance.Connected) return;
			InfoRequested = true;
			RequestGameInfo();
		}

		public void RequestGameInfo()
		{
			GameClient.Instance.Request(new PClientRequest()
			{
				Module = PModule.PGamesUnknownOrAll,
				PlayersCount = new PPlayersCount()
				{
					PlayerCount = 1,
				},
				Otp = new PMobileOTP()
				{
					Token = GameClient.Instance.Token,
					Create = true,
				},
				Referrer = Model.GetLong("ReferrerId", 1234567890123456),
				Connection = new PConnection()
				{
					Type = PRequestType.UnsubscribeAll,
				},
			}).ObserveOnMainThread().Subscribe(res =>
			{
				if (res.Device != null && res.Device.Otp != null)
				{
					MobileOtp = res.Device.Otp;
					// The delay keeps the loading window up briefly after the PIN arrives; with no
					// referrer known yet a QR code must be scanned first.
					AddOne(() => Parent.Change(ReferrerUtils.ReferrerId == 0 ? "ScanQrRequiring" : "Ready"), 1.5f);
				}
				else
				{
					// Clearing the gate lets the RequestInfo loop retry after an answer without an
					// OTP, the same as after an error.
					InfoRequested = false;
					Log.Error($"Otp is not found in {res}");
				}
			}, error =>
			{
				InfoRequested = false;
				Log.Error(error);
			});
		}

		public void ExitThis()
		{
			Model.Set("LoadingWindow", false);
		}
	}

	public class SReadyLobbyM : BaseStateLobbyM
	{
		/// <summary>
		/// Keeps the PIN loop from sending while another PIN request is pending; each response and
		/// error clears it.
		/// </summary>
		private bool _requestingProcess;

		/// <summary>
		/// Remaining PIN lifetime in milliseconds below which a new PIN is created instead of
		/// re-reading the current one.
		/// </summary>
		private const long TimeMlsForNewPin = 20000; // 20 sec

		public override string StateName => "Ready";

		public SReadyLobbyM()
		{
			AddEnter(Enter);
			AddExit(Exit);

			AddLoop(UpdateButtons, 1f, 0.5f);
			AddLoop(RequestCurrentPin, 5f, 0.5f);

			this.Bind<string>("OnBtn", OnBtn);
			this.Bind<string>("OnClickPlayGame", OnClickPlayGame);
		}

		private void Enter()
		{
			Model.Set("WindowMain", true);
			
			// Cleared on entry so the RequestCurrentPin call just below is not skipped.
			_requestingProcess = false;
			RequestCurrentPin();
			UpdateButtons();
		}

		private void Exit()
		{
			Model.Set("WindowMain", false);
		}

		private void OnBtn(string btn)
		{
			switch (btn)
			{
				case "ScanQR":
					Parent.Change("ScanQr");
					break;
				case "ResetPin":
					RequestNewPin();
					break;
				case "AllBalances":
					Parent.Change("AllBalances");
					break;
			}
		}

		protected override void OnReferrerChanged(long refId)
		{
			base.OnReferrerChanged(refId);
			RequestCurrentPin();
		}

		private void UpdateButtons()
		{
			// Play is enabled only when player 1's real balance is above zero.
			Model.Set("GamePlayBtnEnable", Model.GetLong("P1BalanceReal", 0) > 0);
			Model.Set("AllBalancesBtnVisible", IsShowAllBalance);
		}

		private void OnClickPlayGame(string sceneName)
		{
			Log.Info("Start play game " + sceneName);
			SceneLogger.ChangeScene(sceneName);
		}

		private void RequestCurrentPin()
		{
			if (_requestingProcess || !GameClient.Instance.Connected)
				return;

			// ExpiresAt is in Unix milliseconds. With 15000 ms left, which is under 20000, a new
			// PIN is created; a missing OTP takes the same path.
			if (MobileOtp == null ||
				MobileOtp.ExpiresAt - System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() < TimeMlsForNewPin)
			{
				RequestNewPin();
				return;
			}

			_requestingProcess = true;

			// An empty OTP asks for the current PIN without creating one.
			GameClient.Instance.Request(new PClientRequest()
			{
				Module = PModule.PGamesUnknownOrAll,
				PlayersCount = new PPlayersCount()
				{
					PlayerCount = 1,
				},
				Otp = new PMobileOTP(),
				Referrer = Model.GetLong("ReferrerId", 1234567890123456),
			}).ObserveOnMainThread().Subscribe(res =>
			{
				_requestingProcess = false;
				UpdatePin(res);
			}, error =>
			{
				_requestingProcess = false;
				Log.Error(error);
			});
		}

		/// <summary>
		/// Has no pending or connection check, so ResetPin always sends, but it sets the flag so
		/// the loop waits for this request.
		/// </summary>
		private void RequestNewPin()
		{
			_requestingProcess = true;

			GameClient.Instance.Request(new PClientRequest()
			{
				Module = PModule.PGamesUnknownOrAll,
				PlayersCount = new PPlayersCount()
				{
					PlayerCount = 1,
				},
				Otp = new PMobileOTP()
				{
					Create = true,
				},
				Referrer = Model.GetLong("ReferrerId", 1234567890123456),
			}).ObserveOnMainThread().Subscribe(res =>
			{
				_requestingProcess = false;
				UpdatePin(res);
			}, error =>
			{
				_requestingProcess = false;
				Log.Error(error);
			});
		}

		/// <summary>
		/// A response without an OTP clears MobileOtp, which shows the placeholder and makes the
		/// next RequestCurrentPin create a new PIN.
		/// </summary>
		private void UpdatePin(PClientResponse res)
		{
			if (res.Device?.Otp != null)
			{
				MobileOtp = res.Device.Otp;
			}
			else
			{
				MobileOtp = null;
				Log.Error($"Pin is not found in {res}");
			}
		}
	}

	public class SScanQrLobbyM : BaseStateLobbyM
	{
		public override string StateName => "ScanQr";

		public SScanQrLobbyM()
		{
			AddEnter(EnterThis);
			AddExit(ExitThis);

			this.Bind<string>("OnQrCodeScanResult", OnQrCodeScanResult);
			this.Bind<string>("OnBtn", OnBtn);
		}

		private void EnterThis()
		{
			Model.Set("QRScannerEnable", true);
		}

		/// <summary>
		/// The raw scan is kept in ReferrerIdString. An extracted 0 leaves the current referrer
		/// unchanged, and the state returns to Ready either way.
		/// </summary>
		private void OnQrCodeScanResult(string referIdString)
		{
			Log.Info(referIdString);
			Model.Set("ReferrerIdString", referIdString);
			var extracted = DeepLinkUtils.ExtractReferrer(referIdString);
			Log.Info($"extracted={extracted}");
			if (extracted != 0)
				ReferrerUtils.ReferrerId = extracted;

			Parent.Change("Ready");
		}

		private void OnBtn(string btn)
		{
			if (btn == "OpenSettings")
				OpenAppSettings();
			else if (btn == "Close")
				Parent.Change("Ready");
		}

		private void ExitThis()
		{
			Model.Set("QRScannerEnable", false);
		}

		private void OpenAppSettings()
		{
			PermissionsKit.Request(new PermissionRequest.Builder()
					.AddPermission(Permission.USE_CAMERA)
					.ShowApplicationSettingsIfDeniedOrRestricted(true)
					.Build(),
				(result, error) => Log.Info($"Camera authorized={result.Authorized(true)} {error}"));
		}
	}

	/// <summary>
	/// Shown when no referrer is known. It has no Close button and leaves only for ScanQr, or for
	/// Ready once the polled ReferrerUtils.ReferrerId becomes non-zero.
	/// </summary>
	public class SScanQrRequiringLobbyM : BaseStateLobbyM
	{
		public override string StateName => "ScanQrRequiring";

		public SScanQrRequiringLobbyM()
		{
			AddEnter(EnterThis);
			AddExit(ExitThis);
			AddLoop(CheckDeepLink);
			this.Bind<string>("OnBtn", OnBtn);
		}

		private void EnterThis()
		{
			Model.Set("WindowScanQrRequiring", true);
		}

		private void CheckDeepLink()
		{
			if (ReferrerUtils.ReferrerId != 0)
				Parent.Change("Ready");
		}

		private void OnBtn(string btn)
		{
			if (btn == "ScanQR")
			{
				Parent.Change("ScanQr");
			}
		}

		private void ExitThis()
		{
			Model.Set("WindowScanQrRequiring", false);
		}
	}
}
