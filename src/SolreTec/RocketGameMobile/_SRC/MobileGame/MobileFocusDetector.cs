using ZalmeNo.Internal.Proto.CubeGames;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;
using SolreTec.Common;
using UnityEngine;

namespace SolreTec.RocketGameMobile._SRC.MobileGame
{
    public class MobileFocusDetector : MonoBehaviour
    {
        #region SUBSCRIPTIONS_STATES

        private PPilotState StateModelCurrent => Model.Get<PPilotState>("State");
        /// <summary>
        /// Field id 1 and name "PilotBet" together form the model key.
        /// </summary>
        private PPilotBet PilotBet => Model.Get<PPilotBet>(CommonUtils.Field(1, "PilotBet"));
        
        #endregion // END - SUBSCRIPTIONS_STATES

        /// <summary>
        /// Go back to lobby if app is minimized when player is not in the game
        /// </summary>
        /// <param name="paused">true the app is minimized</param>
        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                if (PilotBet == null || PilotBet.Status != PPilotBetStatus.Accept)
                {
                    Debug.LogError("Load Lobby, application is paused");
                    SceneLogger.ChangeScene("Mobile_Lobby");
                }

            }
        }
    }
}
