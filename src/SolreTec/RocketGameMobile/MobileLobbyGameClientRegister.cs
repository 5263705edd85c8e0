/*
 * Registers the lobby client singleton with the shared GameClient at Start.
 */
using SolreTec.Common.Internal.Client;
using UnityEngine;

namespace SolreTec.RocketGameMobile
{
	public class MobileLobbyGameClientRegister : MonoBehaviour
	{
		private void Start()
		{
			GameClient.Instance.RegisterHandler(MobileLobbyGameClient.Instance);
		}
	}
}
