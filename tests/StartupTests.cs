/*
 * Checks what the launcher and exit scenes do on startup without a running server: log archiving,
 * the timed switch to the lobby, quitting and the system info shown in "Update". Timed tests step
 * frames just before and just after each deadline to pin it within 0.2 seconds.
 */
using System.IO;
using System.Linq;
using org.ElvoMex.Core;
using SolreTec.Common.Internal.Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class StartupTests : EngineTest
	{
		[Fact]
		public void LauncherArchivesThePreviousLogAndOpensTheLobbyAfterThreeSeconds()
		{
			var archive = Path.Combine(Cfg.PathInfoFolderUnique, "Last_Logs");
			Directory.CreateDirectory(archive);
			// Fills the archive with 20 logs whose fixed-width names sort by time, so the oldest
			// is "00-00-00".
			for (int i = 0; i < 20; i++)
				File.WriteAllText(Path.Combine(archive, $"LastLog_RocketMobile_2020-01-01_00-00-{i:00}.log"), "");
			File.WriteAllText(Path.Combine(Dir, "Player-prev.log"), "previous run");
			// Clears the client's handler so the later RequestPin shows the launcher set the
			// client up again.
			GameClient.Instance.RegisterHandler(null);

			SceneManager.LoadScene("Launcher");
			// 2.9 then 0.2 seconds of frames bracket the three-second delay before the lobby.
			Frames(2.9f);
			Assert.Equal("Launcher", EngineHost.ActiveScene);
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
			Frames(0.2f);
			Assert.Equal("Mobile_Lobby", EngineHost.ActiveScene);

			var logs = Directory.GetFiles(archive).OrderBy(f => f).ToList();
			Assert.Equal(20, logs.Count);
			// The archive stays at 20 files: the oldest is deleted and the previous run's log is
			// added as the newest, sorting last.
			Assert.DoesNotContain(logs, f => f.EndsWith("00-00-00.log"));
			Assert.Equal("previous run", File.ReadAllText(logs.Last()));
			Assert.Contains("Permissions granted!", File.ReadAllText(Path.Combine(Dir, "Player.log")));
			Assert.NotNull(GameClient.Instance.RequestPin());
		}

		[Theory]
		[InlineData("Relauncher", 0.5f)]
		[InlineData("WrongLauncher", 1f)]
		public void ExitScenesCloseTheApp(string scene, float after)
		{
			SceneManager.LoadScene(scene);
			// Checks the quit is not yet requested 0.1 seconds before the delay and is 0.1 seconds
			// after it.
			Frames(after - 0.1f);
			Assert.False(EngineHost.QuitRequested);
			Frames(0.2f);
			Assert.True(EngineHost.QuitRequested);
		}

		[Fact]
		public void UpdateSceneShowsTheSystemInfo()
		{
			SceneManager.LoadScene("Update");
			EngineHost.Frame(0.02f);

			Assert.Equal($"Processor: {SystemInfo.processorType}", Shown("Processor"));
			Assert.Equal($"System: {SystemInfo.operatingSystem}", Shown("System"));
			Assert.Equal($"Memory: {SystemInfo.systemMemorySize} MB", Shown("Ram"));
		}
	}
}
