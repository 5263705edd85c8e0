/*
 * The mobile init state counts the game as ready only when pilot state exists and the round is in
 * its Play or Bet phase.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;
using RocketGame.FsmMain;
using ZalmeNo.Internal.Proto.CubeGames;

namespace SolreTec.RocketGameMobile
{
    public class SInitRocketMobile : SInitRocket
    {
        public override bool CheckGameReady()
        {
            PPilotState state = Model.Get<PPilotState>("State");
            return state != null && (state.GameState == PEventGameState.Play || state.GameState == PEventGameState.Bet);
        }
    }
}
