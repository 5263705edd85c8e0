/*
 * Shows the settings-changed message for 5000 ms, then reloads the scene given by CommonUtils or
 * returns the parent machine to Ready. A one-shot fallback also returns to Ready. Leaving
 * re-enables devices.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;

namespace SolreTec.Common.SystemSrc.States
{
	public class SGamesChangedReload : CommonSystemState
	{
		public override string StateName => "GamesChangedReload";

		public SGamesChangedReload()
		{
			AddEnter(ShowUpdateMessage);
			AddExit(ExitThis);
			// Fallback if the scene has not changed one second after the 5000 ms message timer.
			AddOne(ReloadSceneError, 6);
		}

		public void ShowUpdateMessage()
		{
			Log.Debug("Start anim reload scene from games change");
			EnableTimer("app.common.settings_changed", 5000, ReloadScene);
		}
		
		private void ReloadScene()
		{
			string scene = CommonUtils.GetReloadSceneName();
			// With no reload scene there is nothing to reload, so the machine goes straight to
			// Ready.
			if (string.IsNullOrEmpty(scene))
				Parent.Change("Ready");
			else
				SceneLogger.ChangeScene(scene);
		}

		private void ReloadSceneError()
		{
			Log.Error("Games change Reload error");
			Parent.Change("Ready");
		}
		
		public void ExitThis()
		{
			Model.Set("DeviceAvailable", true);
		}
	}
}
