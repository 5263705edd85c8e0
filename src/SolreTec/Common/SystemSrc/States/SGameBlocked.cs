/*
 * On entering, the base first disables devices, then this state shows the loading window and
 * switches to the Disconnect scene. Leaving hides the window and re-enables devices.
 */
using SolreTec.Common.SystemSrc.CommonScenes;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;

namespace SolreTec.Common.SystemSrc.States
{
	public class SGameBlocked : CommonSystemState
	{
		public override string StateName => "GameBlocked";

		public SGameBlocked()
		{
			AddEnter(EnterThis);
			AddExit(ExitThis);
		}

		private void EnterThis()
		{
			Model.Set("LoadingWindow", true);
			SceneLogger.ChangeScene("Disconnect");
		}

		private void ExitThis()
		{
			Model.Set("LoadingWindow", false);
			Model.Set("DeviceAvailable", true);
		}
	}
}
