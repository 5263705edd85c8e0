using InstallReferrer;
using org.ElvoMex.Core.Settings;
using SolreTec.RocketGameMobile._SRC.MobileLobby;
using UnityEngine;

namespace SolreTec.RocketGameMobile
{
	/// <summary>
	/// Reads the referrer that the store handed over at install.
	/// </summary>
	public class InstallReferrerManager : MonoBehaviour
	{
		private void Awake()
		{
			GlobalModel.Set("ReferrerIdInstall", DeepLinkUtils.ExtractReferrer(InstallReferrerClient.GetReferrer()));
		}
	}
}
