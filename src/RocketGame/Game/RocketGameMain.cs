/*
 * Awake replaces Settings.Model with a new model and builds the "Main" machine from CreateFsm.
 * Start starts it at "Init", and each Update feeds it the frame time.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Utils;
using RocketGame.FsmMain;
using SolreTec.Common.SystemSrc.States;
using UnityEngine;

namespace RocketGame.Game
{
	/// <summary>
	/// Makes the game scene's model and main state machine, and runs the machine.
	/// </summary>
	public class RocketGameMain : Binder
	{
		public RocketGameMain()
		{
			AddAwake(AwakeThis);
			// Runs after BindOnStart, which the Binder constructor registered first. It needs a
			// state registered under "Init", or FSM logs an error and the machine stays without a
			// state.
			AddStart(() => Settings.Fsm.Start("Init"));
			AddUpdate(() => Settings.Fsm.DoUpdate(Time.deltaTime));
		}

		private void AwakeThis()
		{
			Settings.Model = new SimpleModel();
			var fsm = new FSM { Name = "Main" };
			CreateFsm(fsm);
			Settings.Fsm = fsm;
		}

		protected virtual void CreateFsm(FSM fsm)
		{
			fsm.Add(new SInitRocket());
			fsm.Add(new SReadyRocket());
			fsm.Add(new SGameBlocked());
			fsm.Add(new SUpdate());
			fsm.Add(new SGamesChangedReload());
			fsm.Add(new SLangUpdateReload());
		}
	}
}
