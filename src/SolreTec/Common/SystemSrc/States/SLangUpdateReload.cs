/*
 * After a 5000 ms settings-changed message, stores the current scene as ReturnGameScene and loads
 * the game-selection loading scene.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;
using UnityEngine.SceneManagement;

namespace SolreTec.Common.SystemSrc.States
{
	public class SLangUpdateReload : CommonSystemState
	{
		public override string StateName => "LangUpdateReload";

		public SLangUpdateReload()
		{
			AddEnter(EnterThis);
		}

		public void EnterThis()
		{
			Log.Debug("Start anim reload scene from games change");
			EnableTimer("app.common.settings_changed", 5000, ReloadScene);
		}
		
		private void ReloadScene()
		{
			// Stored before the scene change, while the active scene is still the one to return
			// to.
			GlobalModel.Set("ReturnGameScene", SceneManager.GetActiveScene().name);
			SceneLogger.ChangeScene(CommonUtils.SceneSelectGameLoad);
		}
	}
}
