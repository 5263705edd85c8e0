/*
 * Keeps states by name and moves between them. Change exits the current state and enters the next.
 * DoUpdate and Invoke reach only the current state and do nothing before the first Start.
 */
using System.Collections.Generic;

namespace org.ElvoMex.Core.FiniteStateMachine
{
	/// <summary>
	/// One current state; events and updates reach only that state.
	/// </summary>
	public class FSM
	{
		private readonly Dictionary<string, FSMState> _states = new Dictionary<string, FSMState>();

		public string Name { get; set; }
		public FSMState Current { get; private set; }

		public void Add(FSMState state) => Replace(state, state.StateName);

		public void Replace(FSMState state, string name)
		{
			state.Parent = this;
			// Registering a second state under an existing name replaces the first one.
			_states[name] = state;
		}

		public void Start(string name) => Change(name);

		public void Change(string name)
		{
			// An unknown name is logged, and the current state stays entered.
			if (!_states.TryGetValue(name, out var next))
			{
				Log.Error($"FSM {Name}: no state {name}");
				return;
			}

			Log.Info($"FSM {Name}: {Current?.StateName ?? "-"} -> {name}");
			Current?.Exit();
			Current = next;
			next.Enter();
		}

		public void DoUpdate(float deltaTime) => Current?.DoUpdate(deltaTime);

		public void Invoke(string evt, params object[] args) => Current?.Invoke(evt, args);
	}
}
