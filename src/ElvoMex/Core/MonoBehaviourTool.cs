/*
 * Collects actions for Unity's messages in lists and runs each list in registration order when its
 * message arrives. Update also advances the timers and Path.
 */
using System;
using System.Collections.Generic;
using org.ElvoMex.Core.Internal;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace org.ElvoMex.Core
{
	/// <summary>
	/// MonoBehaviour whose subclasses register their messages, one-shots and loops in the constructor.
	/// One-shots and loops count from Start.
	/// </summary>
	public class MonoBehaviourTool : MonoBehaviour
	{
		private readonly List<Action> _awake = new List<Action>();
		private readonly List<Action> _start = new List<Action>();
		private readonly List<Action> _update = new List<Action>();
		private readonly List<Action> _destroy = new List<Action>();
		private readonly List<Action> _enable = new List<Action>();
		private readonly List<Action> _disable = new List<Action>();
		private readonly TimerList _timers = new TimerList();

		/// <summary>
		/// Runs each update; assigning replaces the old path.
		/// </summary>
		public CPath Path { get; set; }

		/// <summary>
		/// Actions added after a message has fired do not run for it, so registration belongs in
		/// the constructor, as Binder and RocketGameMain do.
		/// </summary>
		public void AddAwake(params Action[] actions) => _awake.AddRange(actions);
		public void AddStart(Action action) => _start.Add(action);
		public void AddUpdate(Action action) => _update.Add(action);
		public void AddDestroy(Action action) => _destroy.Add(action);
		public void AddEnable(Action action) => _enable.Add(action);
		public void AddDisable(Action action) => _disable.Add(action);
		public void AddOne(Action action, float delay, string name = "") => _timers.Add(action, delay, 0, true);
		public void AddLoop(Action action, float interval = 0, float? delay = null) => _timers.Add(action, delay ?? interval, interval, false);

		private void Awake() => _awake.ForEach(a => a());
		private void OnEnable() => _enable.ForEach(a => a());
		private void OnDisable() => _disable.ForEach(a => a());
		private void OnDestroy() => _destroy.ForEach(a => a());

		private void Start()
		{
			_timers.Restart();
			_start.ForEach(a => a());
		}

		/// <summary>
		/// An override must call base.Update, or the timers, Path and update actions stop running.
		/// </summary>
		protected virtual void Update()
		{
			// Order each frame: timers, then Path, both with Time.deltaTime, then the update
			// actions.
			_timers.Update(Time.deltaTime);
			Path?.DoUpdate(Time.deltaTime);
			_update.ForEach(a => a());
		}
	}
}
