using org.ElvoMex.Core.Settings;

namespace SolreTec.Common
{
	public static class CommonUtils
	{
		/// <summary>
		/// The game select loader, which leads on to the saved scene or the lobby.
		/// </summary>
		public const string SceneSelectGameLoad = "SelectGameLoad";

		/// <summary>
		/// A player's model key: Field(1, "Bet") is "P1Bet".
		/// </summary>
		public static string Field(int index, string name) => $"P{index}{name}";

		public static string GetReturnSceneAndClear(string fallbackScene)
		{
			var scene = GlobalModel.GetString("ReturnGameScene");
			GlobalModel.Set("ReturnGameScene", "");
			return string.IsNullOrEmpty(scene) ? fallbackScene : scene;
		}

		/// <summary>
		/// The scene a games change reloads, set when the reload was taken up; empty for none.
		/// </summary>
		public static string GetReloadSceneName() => GlobalModel.GetString("ReloadScene", "");

		/// <summary>
		/// The system state the server's flags call for, or empty.
		/// </summary>
		public static string GetReloadStateName()
		{
			if (GlobalModel.GetBool("Maintenance") || GlobalModel.GetBool("BlockDevice") || GlobalModel.GetBool("MobileClientDisable"))
				return "GameBlocked";
			if (GlobalModel.GetBool("UpdateAvailable"))
				return "Update";
			if (GlobalModel.GetBool("GamesChanged"))
				return "GamesChangedReload";
			return GlobalModel.GetBool("LangChanged") ? "LangUpdateReload" : "";
		}
	}
}
