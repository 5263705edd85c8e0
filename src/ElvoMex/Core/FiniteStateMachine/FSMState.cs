/*
 * Holds one state's enter and exit actions, its timers and its own EventManager. FSM calls Enter,
 * Exit, DoUpdate and Invoke, so handlers and timers act only while the state is current.
 */
using System;
using System.Collections.Generic;
using org.ElvoMex.Core.Internal;
using org.ElvoMex.Core.Model;

namespace org.ElvoMex.Core.FiniteStateMachine
{
	/// <summary>
	/// A state registers its enter and exit actions, its one-shots and loops (counted from each entry)
	/// and its event handlers in the constructor.
	/// </summary>
	public class FSMState
	{
		private readonly List<Action> _enter = new List<Action>();
		private readonly List<Action> _exit = new List<Action>();
		private readonly EventManager _events = new EventManager();
		private readonly TimerList _timers = new TimerList();

		public virtual string StateName => GetType().Name;
		public FSM Parent { get; internal set; }

		public void AddEnter(Action action) => _enter.Add(action);
		public void AddExit(Action action) => _exit.Add(action);
		public void AddOne(Action action, float delay) => _timers.Add(action, delay, 0, true);
		/// <summary>
		/// The first run waits for delay when one is given, otherwise for the interval. For
		/// example, AddLoop(a, 2) first waits 2 s, while AddLoop(a, 2, 0) passes 0 as the first
		/// delay.
		/// </summary>
		public void AddLoop(Action action, float interval = 0, float? delay = null) => _timers.Add(action, delay ?? interval, interval, false);
		public void Bind(string evt, Action handler) => _events.Bind(evt, handler);
		public void Bind<T>(string evt, Action<T> handler) => _events.Bind(evt, handler);

		internal void Enter()
		{
			_timers.Restart();
			_enter.ForEach(a => a());
		}

		internal void Exit()
		{
			_timers.Stop();
			_exit.ForEach(a => a());
		}

		internal void DoUpdate(float deltaTime) => _timers.Update(deltaTime);

		internal void Invoke(string evt, object[] args) => _events.Invoke(evt, args);
	}
}
