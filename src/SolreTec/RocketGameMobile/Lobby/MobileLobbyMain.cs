/*
 * Starts the lobby. Awake installs a fresh SimpleModel, Start registers all six lobby states and
 * enters Init, and each frame advances the FSM by that frame's delta time.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Utils;
using UnityEngine;

namespace SolreTec.RocketGameMobile.Lobby
{
	public class MobileLobbyMain : Binder
	{
		public MobileLobbyMain()
		{
			AddAwake(AwakeThis);
			AddStart(StartThis);
			AddUpdate(UpdateThis);
		}

		private void AwakeThis()
		{
			Settings.Model = new SimpleModel();
		}

		private void StartThis()
		{
			Settings.Fsm = new FSM();
			Settings.Fsm.Add(new SInitLobbyM());
			Settings.Fsm.Add(new SReadyLobbyM());
			Settings.Fsm.Add(new SScanQrLobbyM());
			Settings.Fsm.Add(new SScanQrRequiringLobbyM());
			Settings.Fsm.Add(new SAllBalancesLobbyM());
			Settings.Fsm.Add(new SBalanceChangedMessageLobbyM());

			Settings.Fsm.Start("Init");
		}

		protected void UpdateThis()
		{
			// The null check skips frames before Start has created the FSM.
			Settings.Fsm?.DoUpdate(Time.deltaTime);
		}
	}
}
