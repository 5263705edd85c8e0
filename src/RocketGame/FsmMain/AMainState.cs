using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Settings;
using SolreTec.Common;
using UnityEngine.SceneManagement;
using ZalmeNo.Internal.Proto.CubeGames;

namespace RocketGame.FsmMain
{
	/// <summary>
	/// A state of the game's main machine.
	/// </summary>
	public abstract class AMainState : FSMState
	{
		protected static PPilotState State => Model.Get<PPilotState>("State");
	}

	/// <summary>
	/// Waits for the first round the game can join.
	/// </summary>
	public class SInitRocket : AMainState
	{
		public override string StateName => "Init";

		public SInitRocket()
		{
			AddEnter(() => Model.Set("LoadingWindow", true));
			AddExit(() => Model.Set("LoadingWindow", false));
			AddLoop(CheckReady, 0.1f);
		}

		public virtual bool CheckGameReady() => State != null;

		private void CheckReady()
		{
			if (CheckGameReady())
				Parent.Change("Ready");
		}
	}

	/// <summary>
	/// The game runs; the server's flags lead to the system states. A games or language change is
	/// taken up once.
	/// </summary>
	public class SReadyRocket : AMainState
	{
		public override string StateName => "Ready";

		public SReadyRocket()
		{
			AddLoop(CheckFlags, 0.5f);
		}

		private void CheckFlags()
		{
			var state = CommonUtils.GetReloadStateName();
			if (state == "")
				return;

			if (state == "GamesChangedReload")
			{
				GlobalModel.Set("GamesChanged", false);
				GlobalModel.Set("ReloadScene", SceneManager.GetActiveScene().name);
			}
			else if (state == "LangUpdateReload")
				GlobalModel.Set("LangChanged", false);

			Log.Info($"Server flags lead to {state}");
			Parent.Change(state);
		}
	}
}
