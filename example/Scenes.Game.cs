using org.ElvoMex.Core.Settings;
using RocketGame.PilotCommon.UI;
using SolreTec;
using SolreTec.RocketGameMobile;
using SolreTec.RocketGameMobile._SRC.MobileGame;
using SolreTec.RocketGameMobile.Lobby;
using ZalmeNo.Internal.Proto.CubeGames;

namespace Host
{
	public static partial class Scenes
	{
		private static void RocketGame() => Build(Game, root =>
		{
			root.AddComponent<MobileRocketGameMain>();
			root.AddComponent<MobileRocketGameUpdater>();
			root.AddComponent<MobileFocusDetector>();
			var binder = root.AddComponent<SceneBinder>();

			var loading = Window(root, "LoadingWindow");
			binder.Active(loading, "LoadingWindow");
			Label(loading, "Loading", "Waiting for the next round...");
			var blocked = Window(root, "GameBlockedWindow");
			binder.Active(blocked, "GameBlockedWindow");
			binder.Text(Label(blocked, "GameBlockedMessage"), "GameBlockedMessage", true);
			var system = Window(root, "SystemMessageWindow");
			binder.Active(system, "SystemMessageShow", true);
			binder.Text(Label(system, "SystemMessage"), "SystemMessage", true);

			var round = Label(root, "Round");
			binder.Bind("State", false, state => round.text = state is PPilotState s ? $"{s.GameState} #{s.Id}" : "");
			var multiplier = Label(root, "Multiplier");
			binder.Bind("MainKfView", false, kf => multiplier.text = kf is long k ? $"x{GameUtils.FormatValue(k)}" : "");
			Button(root, "Lobby", () => Model.EventManager.Invoke("OnLobbyButtonClick"));
			Button(root, "Sound", () => Model.EventManager.Invoke("OnVolumeButtonClick"));

			var grab = Child(root, "Grab");
			var grabText = Label(grab, "GrabText");
			Set(grab.AddComponent<TextAutoSizer>(), ("_text", grabText));
			Set(grab.AddComponent<MobileRocketGrab>(), ("_text", grab.GetComponent<TextAutoSizer>()));
		});
	}
}
