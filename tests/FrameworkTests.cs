/*
 * Checks that SGamesChangedReload's timer restarts on each entry, stepping the engine and the
 * machine together.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Settings;
using SolreTec.Common.SystemSrc.States;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The framework's rules, through the first commit's states.
	/// </summary>
	public class FrameworkTests : EngineTest
	{
		private class Ready : FSMState
		{
			public override string StateName => "Ready";
		}

		[Fact]
		public void StateTimersCountFromEachEntry()
		{
			var fsm = new FSM();
			fsm.Add(new Ready());
			fsm.Add(new SGamesChangedReload());
			fsm.Start("GamesChangedReload");
			Assert.False(Model.GetBool("DeviceAvailable", true));
			Assert.True(GlobalModel.GetBool("SystemMessageShow"));

			// Half a second in the state, half out, half in again: the message must reflect only
			// the last 0.5 s, not the 1.0 s spent in the state over both entries.
			Step(fsm, 0.5f);
			fsm.Change("Ready");
			Step(fsm, 0.5f);
			fsm.Change("GamesChangedReload");
			Step(fsm, 0.5f);
			Assert.Equal("GamesChangedReload", fsm.Current.StateName);
			Assert.Equal("Settings changed. Reloading in 5 s", GlobalModel.GetString("SystemMessage"));
		}

		private static void Step(FSM fsm, float seconds)
		{
			for (float time = 0; time < seconds; time += 0.1f)
			{
				UnityEngine.EngineHost.Frame(0.1f);
				fsm.DoUpdate(0.1f);
			}
		}
	}
}
