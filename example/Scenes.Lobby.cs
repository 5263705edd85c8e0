/*
 * Builds the lobby and two small scenes, the pin launcher and the disconnect screen. In the lobby
 * a SceneBinder ties windows, labels and button states to model keys. Lobby buttons report through
 * a single "OnBtn" event that carries the button's name. The balance list, QR scanner and notice
 * are wired with templates and Set calls before Build activates the root.
 */
using org.ElvoMex.Core.Settings;
using SolreTec.Common.SystemSrc.CommonScenes;
using SolreTec.RocketGameMobile;
using SolreTec.RocketGameMobile.Lobby;
using SolreTec.RocketGameMobile.Notify;
using SolreTec.RocketGameMobile.Tests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Name under which Register adds the game scene; the lobby's game item also gets it as its
		/// _sceneName.
		/// </summary>
		public const string Game = "RocketGame";

		private static void Lobby() => Build("Mobile_Lobby", root =>
		{
			// The updater starts first, so it sees the referrer the lobby loads.
			var updater = root.AddComponent<MobileLobbyUpdater>();
			root.AddComponent<MobileLobbyMain>();
			var binder = root.AddComponent<SceneBinder>();
			var loading = Window(root, "LoadingWindow", binder, "LoadingWindow");
			Label(loading, "Loading", "Loading...");

			var main = Window(root, "WindowMain", binder, "WindowMain");
			var pin = Label(main, "Pin");
			binder.Text(pin, "PinCode");
			// MobilePinCodeHideBtn gets the eye button together with the pin label and a "*****"
			// label, both created active here.
			Set(main.AddComponent<MobilePinCodeHideBtn>(), ("_playBtn", Button(main, "Eye")), ("_pinGo", pin.gameObject), ("_hideGo", Label(main, "PinHidden", "*****").gameObject));
			binder.Text(Label(main, "Referrer"), "ReferrerIdStr");
			// A field can be set well after its component was added, as here, because Awake waits
			// until Build activates the root.
			Set(updater, ("_balance", Label(main, "Balance")));
			binder.Active(Label(main, "Connecting", "Connecting...").gameObject, "ConnectingMessage");
			// Each lobby button raises "OnBtn" with its own name as the argument, so handlers tell
			// buttons apart by that string. "Close" is shared by several windows.
			Button(main, "ScanQR", () => Fsm.Invoke("OnBtn", "ScanQR"));
			Button(main, "ResetPin", () => Fsm.Invoke("OnBtn", "ResetPin"));
			binder.Active(Button(main, "AllBalances", () => Fsm.Invoke("OnBtn", "AllBalances")).gameObject, "AllBalancesBtnVisible");
			Set(Child(main, "GameItem").AddComponent<MobileLobbyGameItem>(), ("_playBtn", Button(main, "Play")), ("_sceneName", Game));
			Child(main, "Volume").AddComponent<MobileVolumeButton>();
			binder.Active(Label(main, "Muted", "Sound off").gameObject, "MuteBgSound", true);

			var balances = Window(root, "WindowBalances", binder, "WindowBalances");
			Button(balances, "BalancesClose", () => Fsm.Invoke("OnBtn", "Close"));
			// Template row for the balance list, inactive and unparented so it never shows by
			// itself. MobileLobbyBalanceList gets its MobileLobbyBalanceItem as prefab.
			var item = new GameObject("BalanceItem");
			item.SetActive(false);
			Set(item.AddComponent<MobileLobbyBalanceItem>(), ("_tReferrerId", Label(item, "ItemReferrer")), ("_tBalance", Label(item, "ItemBalance")),
				("_selected", Label(item, "ItemSelected", "(current)").gameObject));
			var list = Child(balances, "BalanceList");
			Set(list.AddComponent<MobileLobbyBalanceList>(), ("prefab", item.GetComponent<MobileLobbyBalanceItem>()), ("sizeStart", 2), ("parent", list.transform));

			var scan = Window(root, "WindowScanQr", binder, "QRScannerEnable");
			var frame = Child(scan, "ScannerFrame");
			((RectTransform)frame.transform).sizeDelta = new Vector2(900, 900);
			var permission = Window(scan, "CameraPermissionError");
			Label(permission, "CameraPermissionText", "Allow the camera in the app settings");
			// The camera feed is a RawImage inside the 900 × 900 frame. The reticle is created
			// inactive, and the permission error window starts hidden and is not bound to a key,
			// so only QrScannerCustom holds references to them.
			Set(scan.AddComponent<QrScannerCustom>(), ("CameraFeed", Child(frame, "CameraFeed").AddComponent<RawImage>()),
				("GO_Reticle", Child(scan, "Reticle", false)), ("_errorPermissionContent", permission));
			Button(scan, "OpenSettings", () => Fsm.Invoke("OnBtn", "OpenSettings"));
			Button(scan, "ScanClose", () => Fsm.Invoke("OnBtn", "Close"));

			var requiring = Window(root, "WindowScanQrRequiring", binder, "WindowScanQrRequiring");
			Label(requiring, "ScanRequired", "Scan the QR code of your operator");
			Button(requiring, "ScanQRRequired", () => Fsm.Invoke("OnBtn", "ScanQR"));

			var message = Window(root, "BalanceChangedMessage", binder, "BalanceChangedMessage");
			binder.Text(Label(message, "MessageText"), "BalanceChangeMessageText");
			Button(message, "MessageOk", () => Fsm.Invoke("OnBtn", "Ok"));
			Button(message, "MessageClose", () => Fsm.Invoke("OnBtn", "Close"));

			var notice = Child(root, "Notice");
			// The sprites carry only the names cash_in, cash_out and referrer, with no image data.
			Set(notice.AddComponent<MessageNotify>(), ("_anim", notice.AddComponent<Animator>()), ("_back", notice.AddComponent<Image>()),
				("_textField", Label(notice, "NoticeText")), ("_sprites", new[] { new Sprite { name = "cash_in" }, new Sprite { name = "cash_out" }, new Sprite { name = "referrer" } }));

			var test = Child(root, "TestCanvas");
			Set(test.AddComponent<TestSetReferrer>(), ("_inputRefer", test.AddComponent<TMP_InputField>()), ("_inputMsg", Label(test, "TestMessage")),
				("_testCanvas", test), ("_removeToken", Button(test, "RemoveToken")), ("_removePrefs", Button(test, "RemovePrefs")));
		});

		/// <summary>
		/// The pin window is a plain Window, starts hidden and is not bound to a model key.
		/// LauncherMain receives it as _pinBorder, along with the status label and the system
		/// message window.
		/// </summary>
		private static void LauncherPin() => Build("LauncherPin", root =>
		{
			var binder = root.AddComponent<SceneBinder>();
			var pin = Window(root, "PinBorder");
			Label(pin, "PinTitle", "Give this pin to the operator");
			binder.Text(Label(pin, "PinCode"), "PinCode");
			Set(root.AddComponent<LauncherMain>(), ("_tError", Label(root, "Status")), ("_systemMessage", Window(root, "SystemMessage")), ("_pinBorder", pin));
		});

		private static void Disconnect() => Build("Disconnect", root =>
		{
			var binder = root.AddComponent<SceneBinder>();
			binder.Text(Label(root, "DisconnectMessage"), "DisconnectMessage", true);
			binder.Text(Label(root, "SystemMessage"), "SystemMessage", true);
			root.AddComponent<DisconnectMain>();
		});
	}
}
