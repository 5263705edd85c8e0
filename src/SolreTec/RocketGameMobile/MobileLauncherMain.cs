/*
 * Loads the Mobile_Lobby scene through a LoadLobby call that the constructor registers with AddOne
 * and 3f.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using UnityEngine;

namespace SolreTec.RocketGameMobile
{
	public class MobileLauncherMain : MonoBehaviourTool
	{
		public MobileLauncherMain()
		{
			AddOne(LoadLobby, 3f);
		}

		private void LoadLobby()
		{
			SceneLogger.ChangeScene("Mobile_Lobby");
		}
	}
}
