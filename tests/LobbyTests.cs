/*
 * Checks the launcher and mobile lobby against the test server: how the referrer is picked from
 * deep links, install data, saved values, QR codes and server moves, and how the pairing pin,
 * balances, notices and the Play button behave. Tests usually preload saved data or engine inputs,
 * load a scene, then wait for "WindowMain" before asserting. Saved values go through DataSaver
 * under "ReferrerIdLast" and "ReferrerAllIds", which later lobby starts read back.
 */
using System.Collections.Generic;
using Host;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class LobbyTests : ServerTest
	{
		public LobbyTests() => StartServer();

		[Fact]
		public void DeepLinkReferrerIsUsedOnTheFirstLobbyStart()
		{
			// The deep-link referrer 1002 must win over the install referrer 1001 on the first
			// start.
			EngineHost.AbsoluteURL = "rocket://open?referrer=1002";
			EngineHost.InstallReferrer = "referrer=1001";
			SceneManager.LoadScene("Launcher");
			Until(() => Visible("WindowMain"));

			Assert.Equal("1002", Shown("Referrer"));
			// Referrer 1002 holds its balance in USD, so an empty account shows "0.00 USD".
			Assert.Equal("0.00 USD", Shown("Balance"));
		}

		[Fact]
		public void InstallReferrerFillsOnlyAnEmptyReferrer()
		{
			// The referrer is taken from the "referrer" pair even when other pairs come before it.
			EngineHost.InstallReferrer = "utm_source=store&referrer=1002";
			SceneManager.LoadScene("Launcher");
			Until(() => Visible("WindowMain"));
			Assert.Equal("1002", Shown("Referrer"));

			// Started again: the saved referrer wins.
			GlobalModel.Current = new SimpleModel();
			EngineHost.InstallReferrer = "referrer=1001";
			SceneManager.LoadScene("Launcher");
			Until(() => Visible("WindowMain"));
			Assert.Equal("1002", Shown("Referrer"));
		}

		[Fact]
		public void LobbyLoadsTheSavedReferrerAndShowsThePairingPin()
		{
			DataSaver.Save(1001L, "ReferrerIdLast");
			SceneManager.LoadScene("Mobile_Lobby");
			EngineHost.Frame(0.05f);
			// One short frame after loading, the lobby still shows its loading window.
			Assert.True(Visible("LoadingWindow"));

			Until(() => Visible("WindowMain"));
			Assert.False(Visible("LoadingWindow"));
			// The pin is exactly five digits, and the server must list it with a 0.00 balance for
			// referrer 1001.
			Assert.Matches(@"^\d{5}$", Shown("Pin"));
			Assert.Contains($"code {Shown("Pin")} balances 1001: 0.00", Command("devices"));
		}

		[Fact]
		public void LobbyWithoutConnectionGoesToDisconnectAfterTenSeconds()
		{
			Server.Stop();
			Until(() => !GameClient.Instance.Connected);
			SceneManager.LoadScene("Mobile_Lobby");
			// Frames 9.9 and then 0.2 bracket the ten-second limit: still in the lobby just before
			// it, in "Disconnect" just after.
			Frames(9.9f);
			Assert.Equal("Mobile_Lobby", EngineHost.ActiveScene);
			Frames(0.2f);
			Assert.Equal("Disconnect", EngineHost.ActiveScene);
		}

		[Fact]
		public void ReadyKeepsThePinNewOneOnResetAndTheEyeHidesIt()
		{
			OpenLobby(1001);
			var pin = Shown("Pin");
			// 5.5 seconds of frames plus half a second of waiting must leave a pin with a normal
			// lifetime unchanged.
			Frames(5.5f);
			Wait(0.5);
			Assert.Equal(pin, Shown("Pin"));

			HostInput.Touch("ResetPin");
			Until(() => Shown("Pin") != pin);
			HostInput.Touch("Eye");
			Assert.False(Visible("Pin"));
			Assert.Equal("*****", Shown("PinHidden"));
		}

		[Fact]
		public void PinWithUnderTwentySecondsLeftIsRenewed()
		{
			// With 19 seconds of life, below the twenty-second threshold, the same wait must bring
			// a new pin.
			Data.OtpLifeSeconds = 19;
			OpenLobby(1001);
			var pin = Shown("Pin");
			Frames(5.5f);
			Until(() => Shown("Pin") != pin);
		}

		[Fact]
		public void BalanceIsKeptFromTheServerAndNotAskedWhilePaused()
		{
			OpenLobby(1001);
			Command($"cash 1001 {Shown("Pin")} 50");
			Until(() => Shown("Balance") == "50.00 EUR");

			EngineHost.Pause(true);
			Wait(0.5);
			// The 20.00 paid during the pause is only shown after resuming: 50 + 20 = 70.00 EUR.
			Command($"cash 1001 {Shown("Pin")} 20");
			Wait(2);
			Assert.Equal("50.00 EUR", Shown("Balance"));
			EngineHost.Pause(false);
			Until(() => Shown("Balance") == "70.00 EUR");
		}

		[Fact]
		public void OutdatedClientGoesToUpdate()
		{
			OpenLobby(1001);
			Command("minversion 2.0.0");
			Until(() => EngineHost.ActiveScene == "Update");
		}

		[Fact]
		public void CashAndReferrerChangesShowNotices()
		{
			OpenLobby(1001, 1001, 1002);
			var code = Shown("Pin");
			Command($"cash 1001 {code} 50");
			Until(() => Shown("NoticeText") == "Cash in: 50.00 EUR");
			Command($"cash 1002 {code} 5");
			// A negative amount is a withdrawal and is shown without its sign as "Cash out: 20.00
			// EUR".
			Command($"cash 1001 {code} -20");
			Until(() => Shown("NoticeText") == "Cash out: 20.00 EUR");

			SolreTec.RocketGameMobile.ReferrerUtils.ReferrerId = 1002;
			// Switching to 1002 shows the notice and then the 5.00 USD paid to 1002 earlier.
			Until(() => Shown("NoticeText") == "Account changed");
			Until(() => Shown("Balance") == "5.00 USD");
		}

		[Fact]
		public void BalancesListShowsTheLargestFirstAndSelectsTheTouchedOne()
		{
			OpenLobby(1001, 1001, 1002);
			// The list button stays hidden until more than one referrer holds money.
			Assert.False(Visible("AllBalances"));
			Command($"cash 1001 {Shown("Pin")} 10");
			Command($"cash 1002 {Shown("Pin")} 30");
			Until(() => Visible("AllBalances"));

			HostInput.Touch("AllBalances");
			Until(() => Shown("ItemReferrer#2") == "1001");
			// The largest balance comes first: 30.00 USD for 1002 above 1001 with 10.00 EUR, whose
			// row is the second of each name ("#2").
			Assert.Equal(("1002", "30.00 USD"), (Shown("ItemReferrer"), Shown("ItemBalance")));
			// The selection mark sits in the row of 1001, the current referrer, and the other
			// row's mark is hidden.
			Assert.Same(HostInput.Find("ItemReferrer#2").transform.parent, HostInput.Find("ItemSelected").transform.parent);
			Assert.False(Visible("ItemSelected#2"));

			// Touching the 1002 row makes it the current referrer and returns to the main window
			// with its balance.
			HostInput.Touch("ItemReferrer");
			Until(() => Visible("WindowMain") && Shown("Balance") == "30.00 USD");
			Assert.Equal("1002", Shown("Referrer"));
		}

		[Fact]
		public void QrCodeWithAReferrerSelectsItAndTheListIsSaved()
		{
			OpenLobby(1001);
			HostInput.Touch("ScanQR");
			Until(() => Visible("WindowScanQr"));
			// The referrer is read from the link's query, so a full URL works.
			HostInput.ShowQr("https://rocket.example/open?referrer=1002");
			Until(() => Visible("WindowMain"));

			Assert.Equal("1002", Shown("Referrer"));
			// The new referrer is added after the known one in the saved list and saved as the
			// last one used.
			Assert.Equal(new List<long> { 1001, 1002 }, DataSaver.Load<List<long>>("ReferrerAllIds"));
			Assert.Equal(1002, DataSaver.Load<long>("ReferrerIdLast"));
		}

		[Fact]
		public void QrCodeWithoutAReferrerChangesNothingAndDeniedCameraOpensTheSettings()
		{
			OpenLobby(1001);
			HostInput.Touch("ScanQR");
			Until(() => Visible("WindowScanQr"));
			HostInput.ShowQr("hello");
			Until(() => Visible("WindowMain"));
			Assert.Equal("1001", Shown("Referrer"));

			EngineHost.CameraPermission = false;
			HostInput.Touch("ScanQR");
			Until(() => Visible("CameraPermissionError"));
			HostInput.Touch("OpenSettings");
			// The settings button opens the platform's "app-settings:" URL.
			Assert.Equal("app-settings:", EngineHost.LastOpenedUrl);
			EngineHost.CameraPermission = true;
			// Resuming after the permission is granted is what makes the lobby check the camera
			// again and drop the error.
			EngineHost.Pause(false);
			Until(() => !Visible("CameraPermissionError"));
			HostInput.Touch("ScanClose");
			Until(() => Visible("WindowMain"));
		}

		[Fact]
		public void ServerReferrerChangeShowsTheMessageUntilOk()
		{
			OpenLobby(1001);
			Command($"move {Shown("Pin")} 1002");
			Until(() => Visible("BalanceChangedMessage"));
			// A server-side move of the pin to another referrer shows this message until
			// "MessageOk" is pressed.
			Assert.Equal("Your account has changed.", Shown("MessageText"));

			HostInput.Touch("MessageOk");
			Until(() => Visible("WindowMain"));
			Assert.Equal("1002", Shown("Referrer"));
		}

		[Fact]
		public void WithoutReferrerTheLobbyAsksForAQrCode()
		{
			SceneManager.LoadScene("Mobile_Lobby");
			// With nothing saved and no referrer given, the lobby demands a QR scan before
			// anything else.
			Until(() => Visible("WindowScanQrRequiring"));
			HostInput.Touch("ScanQRRequired");
			Until(() => Visible("WindowScanQr"));
			HostInput.ShowQr("referrer=1001");
			Until(() => Visible("WindowMain"));
			Assert.Equal("1001", Shown("Referrer"));
		}

		[Fact]
		public void RejectedReferrerIsDroppedForTheNextKnownOne()
		{
			// 999 is an id the server rejects; 1001 is the next known one in the saved list.
			DataSaver.Save(new List<long> { 999, 1001 }, "ReferrerAllIds");
			DataSaver.Save(999L, "ReferrerIdLast");
			SceneManager.LoadScene("Mobile_Lobby");
			Until(() => Visible("BalanceChangedMessage"));
			HostInput.Touch("MessageClose");
			Until(() => Visible("WindowMain"));

			Assert.Equal("1001", Shown("Referrer"));
			// The rejected id is removed from the saved list, leaving only 1001, and the local
			// server stays off.
			Assert.Equal(new List<long> { 1001 }, DataSaver.Load<List<long>>("ReferrerAllIds"));
			Assert.False(GlobalModel.GetBool("LocalServerEnable"));
		}

		[Fact]
		public void LastRejectedReferrerLeavesReferrerZeroAndTheLocalServer()
		{
			// The only saved id is rejected, so no referrer is left to fall back on.
			DataSaver.Save(new List<long> { 1234567890123 }, "ReferrerAllIds");
			DataSaver.Save(1234567890123L, "ReferrerIdLast");
			SceneManager.LoadScene("Mobile_Lobby");
			Until(() => GlobalModel.GetBool("LocalServerEnable"));
			// With no valid referrer, the id becomes 0, the saved list ends up empty and the local
			// server is switched on.
			Assert.Equal(0, GlobalModel.GetLong("ReferrerId"));
			Assert.Empty(DataSaver.Load<List<long>>("ReferrerAllIds"));
		}

		[Fact]
		public void PlayWorksOnlyWithMoneyAndOpensTheGame()
		{
			OpenLobby(1001);
			Until(() => Shown("Balance") == "0.00 EUR");
			Frames(1.2f);
			HostInput.Touch("Play");
			// At a zero balance, touching Play leaves the lobby in place.
			Assert.Equal("Mobile_Lobby", EngineHost.ActiveScene);

			Command($"cash 1001 {Shown("Pin")} 10");
			Until(() => HostInput.Find("Play").GetComponent<UnityEngine.UI.Button>().interactable);
			HostInput.Touch("Play");
			Until(() => EngineHost.ActiveScene == Scenes.Game);
		}
	}
}
