using org.ElvoMex.Core;
using org.ElvoMex.Tools;

namespace SolreTec.Common.SystemSrc.CommonScenes
{
	/// <summary>
	/// The game select loader: goes back to the scene saved before it came (a language change, a
	/// disconnect that ended at the launcher pin), else to the lobby, the mobile game select.
	/// </summary>
	public class SelectGameLoadMain : MonoBehaviourTool
	{
		public SelectGameLoadMain()
		{
			AddStart(() => SceneLogger.ChangeScene(CommonUtils.GetReturnSceneAndClear("Mobile_Lobby")));
		}
	}
}
