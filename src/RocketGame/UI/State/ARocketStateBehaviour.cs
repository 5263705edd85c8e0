using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using ZalmeNo.Internal.Proto.CubeGames;

namespace RocketGame.UI.State
{
	/// <summary>
	/// A view that follows the round: a hook for each phase, called when the phase changes.
	/// </summary>
	public abstract class ARocketStateBehaviour : Binder
	{
		private PEventGameState? _phase;

		protected ARocketStateBehaviour()
		{
			AddStart(() => AutoBind(Constants.OnChanged("State"), OnStateChanged));
		}

		protected abstract void SetBetStatus();
		protected abstract void SetPlayStatus();
		protected abstract void SetLoseStatus();

		private void OnStateChanged()
		{
			var phase = Model.Get<PPilotState>("State")?.GameState;
			if (phase == null || phase == _phase)
				return;
			_phase = phase;
			RoundPhase.Dispatch(phase.Value, SetBetStatus, SetPlayStatus, SetLoseStatus);
		}
	}
}
