/*
 * On Awake, extracts a referrer from the URL that opened the app and stores it under
 * ReferrerIdDeepLink in the global model.
 */
using org.ElvoMex.Core.Settings;
using SolreTec.RocketGameMobile._SRC.MobileLobby;
using UnityEngine;

namespace SolreTec.RocketGameMobile
{
   public class MobileDeepLinkReader : MonoBehaviour
   {
      [SerializeField] private long _setDebugReferId = 1234567890123456;

      private void Awake()
      {
         GlobalModel.Set("ReferrerIdDeepLink", DeepLinkUtils.ExtractReferrer(Application.absoluteURL));
      }
   }
}
