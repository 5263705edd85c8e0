using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using Host;
using org.ElvoMex.Core;
using org.ElvoMex.Tools.Internal;
using Server;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.SystemSrc;
using SolreTec.RocketGameMobile;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
	/// <summary>
	/// A test against the server stand-in, started on a free loopback port that the client's
	/// settings point at.
	/// </summary>
	public abstract class ServerTest : EngineTest
	{
		protected readonly ServerData Data = new ServerData
		{
			BetSeconds = 2,
			WinSeconds = 1,
			Growth = 0.5,
			Referrers = { new ReferrerData { Id = 1001, Currency = "EUR" }, new ReferrerData { Id = 1002, Currency = "USD" } },
			Jackpots = { new JackpotData { Id = 1, Name = "Mini", Start = 10000 } },
		};

		protected GameServer Server;
		protected int Port;

		protected void StartServer()
		{
			Server = new GameServer(Data, 7);
			Port = Server.Start(Port);
			Cfg.GameCfg.ServerAddress = Cfg.GameCfg.LocalServerAddress = $"127.0.0.1:{Port}";
			StellarConfig.Instance.ResetFlags();
			// As a new app: the launcher registers the lobby's handler.
			GameClient.Instance.RegisterHandler(null);
			GameClient.Instance.Reconnect();
			Until(() => GameClient.Instance.Connected);
		}

		public override void Dispose()
		{
			Server?.Stop();
			Until(() => !GameClient.Instance.Connected);
			base.Dispose();
		}

		/// <summary>
		/// Runs frames, letting real time pass for the network, until the condition holds.
		/// </summary>
		protected static void Until(Func<bool> condition, double seconds = 10)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed.TotalSeconds > seconds)
					throw new TimeoutException("condition not met in time");
				EngineHost.Frame(0.05f);
				Thread.Sleep(5);
			}
		}

		protected static void Wait(double seconds)
		{
			var clock = Stopwatch.StartNew();
			Until(() => clock.Elapsed.TotalSeconds >= seconds, seconds + 1);
		}

		/// <summary>
		/// Opens a scene that the app reaches after the launcher, which registered the lobby's handler.
		/// </summary>
		protected static void OpenAfterLauncher(string scene)
		{
			GameClient.Instance.RegisterHandler(MobileLobbyGameClient.Instance);
			SceneManager.LoadScene(scene);
		}

		protected string Command(string line) => Server.Command(line);

		protected string DevicePin() => Regex.Match(Command("devices"), @"pin (\d+)").Groups[1].Value;

		/// <summary>
		/// Opens the game from the lobby as a player does, with that much money on referrer 1001.
		/// </summary>
		protected string OpenGame(int money = 100)
		{
			OpenLobby(1001);
			var code = Shown("Pin");
			Command($"cash 1001 {code} {money}");
			Until(() => HostInput.Find("Play").GetComponent<UnityEngine.UI.Button>().interactable);
			HostInput.Touch("Play");
			Until(() => EngineHost.ActiveScene == Scenes.Game && org.ElvoMex.Core.Utils.Settings.Fsm.Current?.StateName == "Ready");
			return code;
		}

		/// <summary>
		/// Starts the app with saved referrers and waits for the lobby's main window.
		/// </summary>
		protected void OpenLobby(long referrer, params long[] known)
		{
			DataSaver.Save(new List<long>(known.Length > 0 ? known : new[] { referrer }), "ReferrerAllIds");
			DataSaver.Save(referrer, "ReferrerIdLast");
			SceneManager.LoadScene("Launcher");
			Until(() => Visible("WindowMain") && Shown("Pin") != "----");
			Frames(0.2f);
		}
	}
}
