/*
 * Holds the current model and state machine as static properties, plus two extension helpers.
 */
using System;
using System.Collections.Generic;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using UnityEngine;

namespace org.ElvoMex.Core.Utils
{
	/// <summary>
	/// The current scene's model and state machine.
	/// </summary>
	public static class Settings
	{
		public static SimpleModel Model { get; set; } = new SimpleModel();
		public static FSM Fsm { get; set; }

		/// <summary>
		/// Reads Model at each call, so events go to whichever model is current at that moment.
		/// </summary>
		public static void Invoke(string evt, params object[] args) => Model.EventManager.Invoke(evt, args);
	}

	public static class Extensions
	{
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (var item in items)
				action(item);
		}

		public static Color SetA(this Color color, float a)
		{
			// Color is a struct, so this changes a copy and the caller must use the returned
			// value.
			color.a = a;
			return color;
		}
	}
}
