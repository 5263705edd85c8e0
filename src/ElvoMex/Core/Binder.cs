/*
 * Subclasses call AutoBind to add handlers to the current model's EventManager. Each handler is
 * recorded with that manager, and on destroy it is removed from the manager it was added to, even
 * if Settings.Model was replaced since.
 */
using System;
using System.Collections.Generic;
using org.ElvoMex.Core.Model;

namespace org.ElvoMex.Core
{
	/// <summary>
	/// MonoBehaviourTool that binds handlers to the scene model's events and unbinds them when destroyed.
	/// </summary>
	public class Binder : MonoBehaviourTool
	{
		private readonly List<(EventManager events, string name, Delegate handler)> _bound = new();

		public Binder()
		{
			AddStart(BindOnStart);
			AddDestroy(UnBindAll);
		}

		protected virtual void BindOnStart()
		{
		}

		public void AutoBind(string evt, Action handler) => Bind(evt, handler);
		public void AutoBind<T>(string evt, Action<T> handler) => Bind(evt, handler);
		public void AutoBind<T1, T2>(string evt, Action<T1, T2> handler) => Bind(evt, handler);

		private void Bind(string evt, Delegate handler)
		{
			var events = Settings.Model.EventManager;
			events.Add(evt, handler);
			_bound.Add((events, evt, handler));
		}

		private void UnBindAll()
		{
			_bound.ForEach(b => b.events.Remove(b.name, b.handler));
			// Clearing leaves nothing to remove if destroy runs again.
			_bound.Clear();
		}
	}
}
