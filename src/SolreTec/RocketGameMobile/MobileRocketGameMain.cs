/*
 * Adapts the rocket game's main state machine for the mobile client. After the base machine is
 * built, the Init and GameBlocked states are swapped for mobile versions, and a lobby button that
 * changes scene is bound. The mobile blocked state mutes sound, opens a blocking window with a
 * reason message, and keeps rechecking on a loop until a new betting phase lets it hand control to
 * Ready.
 */
using RocketGame.FsmMain;
using RocketGame.Game;

using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using SolreTec.Common;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.CubeGames;
using UniRx;

namespace SolreTec.RocketGameMobile
{
    public class MobileRocketGameMain : RocketGameMain
    {
        protected override void CreateFsm(FSM fsm)
        {
            // The reconnect runs before the base machine is built, and only when the
            // LocalServerEnable flag is set.
            if (GlobalModel.GetBool("LocalServerEnable"))
                GameClient.Instance.Reconnect();

            base.CreateFsm(fsm);
            // These calls must follow base.CreateFsm, which registers the states that they replace
            // by name.
            fsm.Replace(new SInitRocketMobile(), "Init");
            fsm.Replace(new SGameBlockedMobile(), "GameBlocked");
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind("OnVolumeButtonClick", OnVolumeButtonClick);
            AutoBind("OnLobbyButtonClick", OnLobbyButtonClick);
        }

        void OnVolumeButtonClick()
        {
        }

        private void OnLobbyButtonClick()
        {
            SceneLogger.ChangeScene("Mobile_Lobby");
        }
    }

    /// <summary>
    /// Enter and Exit set and clear the same three flags as a pair, so leaving this state restores
    /// sound and device availability.
    /// </summary>
    public class SGameBlockedMobile : AMainState
    {
        public override string StateName => "GameBlocked";

        public SGameBlockedMobile() : base()
        {
            AddEnter(EnterThis);

            AddExit(ExitThis);

            AddLoop(CheckFlags, 1f);
        }

        private void EnterThis()
        {
            GlobalModel.Set("MuteAllSound", true);

            Model.Set("DeviceAvailable", false);
            Model.Set("GameBlockedWindow", true);

            SetText();
        }

        private void SetText()
        {
            // The checks run in priority order: a disabled mobile client wins over a blocked
            // device, which wins over maintenance. With none of them set, a generic translated
            // message is shown.
            if (GlobalModel.GetBool("MobileClientDisable"))
            {
                GlobalModel.Set("GameBlockedMessage", GlobalModel.GetString("MobileClientDisableMessage"));
                return;
            }

            if (GlobalModel.GetBool("BlockDevice"))
            {
                GlobalModel.Set("GameBlockedMessage", GlobalModel.GetString("BlockDeviceMessage"));
                return;
            }

            if (GlobalModel.GetBool("Maintenance"))
            {
                GlobalModel.Set("GameBlockedMessage", GlobalModel.GetString("MaintenanceMessage"));
                return;
            }

            GlobalModel.Set("GameBlockedMessage", Text.Get("app.rocket_mobile.block_home_play"));
        }

        private void CheckFlags()
        {
            // The message is refreshed on every tick, so flag changes made while the window is
            // open show up.
            SetText();

            // While the reload state name is GameBlocked, the state stays put even if a betting
            // round has begun.
            if (CommonUtils.GetReloadStateName() == "GameBlocked")
                return;

            // A missing State makes this comparison false, so no transition happens until pilot
            // state arrives.
            if (Model.Get<PPilotState>("State")?.GameState == PEventGameState.Bet)
                Parent.Change("Ready");
        }

        private void ExitThis()
        {
            GlobalModel.Set("MuteAllSound", false);
            Model.Set("GameBlockedWindow", false);
            Model.Set("DeviceAvailable", true);
        }
    }
}
