/*
 * Runs the Disconnect and LauncherPin screens against a server started for each test, steered by
 * text commands and by stopping and restarting it, then waits on the active scene and the shown
 * texts. The last test checks which exception types server statuses and a lost connection reach
 * the game as.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZalmeNo.Internal.Proto.CubeGames;

namespace Tests
{
	public class CommonScreenTests : ServerTest
	{
		public CommonScreenTests() => StartServer();

		/// <summary>
		/// The pin is approved first, so only the stopped server can push the client out of the
		/// lobby; restarting on the same port must bring it back with no further command.
		/// </summary>
		[Fact]
		public void SilentServerSendsTheLobbyToDisconnectWhichComesBack()
		{
			OpenLobby(1001);
			Command($"approve {DevicePin()}");
			Server.Stop();
			Until(() => EngineHost.ActiveScene == "Disconnect", 15);
			Until(() => Shown("DisconnectMessage") == "Not connected");

			Server.Start(Port);
			Until(() => EngineHost.ActiveScene == "Mobile_Lobby", 20);
		}

		/// <summary>
		/// Approval alone must not leave Disconnect while maintenance is on; only switching the
		/// flag off does.
		/// </summary>
		[Fact]
		public void DisconnectWaitsOutMaintenanceThenGoesToGameSelect()
		{
			Command("flag maintenance on Back at five");
			OpenAfterLauncher("Disconnect");
			Until(() => Shown("DisconnectMessage") == "Back at five");
			Command($"approve {DevicePin()}");
			Frames(12f);
			Assert.Equal("Disconnect", EngineHost.ActiveScene);

			Command("flag maintenance off");
			Until(() => EngineHost.ActiveScene == "Mobile_Lobby", 20);
		}

		[Fact]
		public void DisconnectSendsADeviceWithAPinToLauncherPin()
		{
			OpenAfterLauncher("Disconnect");
			Until(() => EngineHost.ActiveScene == "LauncherPin", 20);
		}

		/// <summary>
		/// Reading the second connection's reply blocks until the server has handled this client's
		/// token there, so the duplicate exists before Disconnect opens.
		/// </summary>
		[Fact]
		public void DisconnectTellsOfADuplicateConnection()
		{
			using var other = new TcpClient("127.0.0.1", Port);
			new PClientRequest { Token = GameClient.Instance.Token }.WriteDelimitedTo(other.GetStream());
			PClientResponse.Parser.ParseDelimitedFrom(other.GetStream());

			OpenAfterLauncher("Disconnect");
			Until(() => Shown("DisconnectMessage") == "This device is already connected", 30);
		}

		[Fact]
		public void LauncherPinShowsThePinUntilApproved()
		{
			OpenAfterLauncher("LauncherPin");
			Until(() => Shown("PinCode") is { Length: 4 });
			Assert.Equal(DevicePin(), Shown("PinCode"));

			Command($"approve {DevicePin()}");
			Until(() => EngineHost.ActiveScene == "Mobile_Lobby");
		}

		[Fact]
		public void LauncherPinTellsOfAnErrorAnswer()
		{
			OpenAfterLauncher("LauncherPin");
			Until(() => Visible("PinCode"));
			Command("minversion 9.0.0");
			Until(() => Visible("SystemMessage") && Shown("Status") == "Connection lost");
			Assert.False(Visible("PinBorder"));
		}

		/// <summary>
		/// Timing: the first ping at 15 s finds the server down, and it restarts at 15.5 s. At 34.5
		/// s (15.5 + 19) the client must still be offline because the next ping is due at 35 s, and
		/// one more second passes that ping.
		/// </summary>
		[Fact]
		public void LauncherPinPingsReconnectFifteenSecondsInAndEveryTwentyAfter()
		{
			Server.Stop();
			Until(() => !GameClient.Instance.Connected);
			OpenAfterLauncher("LauncherPin");
			Frames(15.5f);
			Thread.Sleep(500);
			Server.Start(Port);
			Frames(19f);
			Thread.Sleep(500);
			Assert.False(GameClient.Instance.Connected);

			Frames(1f);
			Until(() => Shown("PinCode") is { Length: 4 });
		}

		[Fact]
		public void ServerStatusesBecomeTheExceptionsTheGameCatches()
		{
			var status = Assert.IsType<GameTcpException<PStatus>>(Error(new PClientRequest { Referrer = 999 }));
			Assert.Equal("record not found", status.Message);
			var pilot = Assert.IsType<GameTcpException<PPilotStatus>>(Error(new PClientRequest
			{
				Module = PModule.PGamesPilot, Referrer = 1001, Pilot = new PPilotGameRequest { Take = new PPilotTake { Place = 1, Id = 5 } },
			}));
			Assert.Equal(PPilotStatus.WrongState, pilot.Status);

			Server.Stop();
			Until(() => !GameClient.Instance.Connected);
			Assert.IsType<DisconnectException>(Error(new PClientRequest()));
		}

		/// <summary>
		/// Waits for the observer's first call: a response gives null and an error gives itself, so
		/// the type checks fail on success. OnCompleted sets nothing, so a request that only
		/// completes is never marked done.
		/// </summary>
		private static Exception Error(PClientRequest request)
		{
			Exception error = null;
			var done = false;
			GameClient.Instance.Request(request, null, false).Subscribe(new Observer(e => (error, done) = (e, true)));
			Until(() => done);
			return error;
		}

		private class Observer : IObserver<PClientResponse>
		{
			private readonly Action<Exception> _done;
			public Observer(Action<Exception> done) => _done = done;
			public void OnNext(PClientResponse value) => _done(null);
			public void OnError(Exception error) => _done(error);
			public void OnCompleted() { }
		}
	}
}
