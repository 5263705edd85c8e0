/*
 * Keeps a list of handlers per event name and calls them through reflection, fitting the event's
 * arguments to each handler's parameters by position.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace org.ElvoMex.Core.Model
{
	/// <summary>
	/// Named events; a handler with fewer parameters than the event's arguments gets the leading ones.
	/// </summary>
	public class EventManager
	{
		private readonly Dictionary<string, List<Delegate>> _handlers = new Dictionary<string, List<Delegate>>();

		public void Bind(string evt, Action handler) => Add(evt, handler);
		public void Bind<T>(string evt, Action<T> handler) => Add(evt, handler);
		public void UnBind(string evt, Action handler) => Remove(evt, handler);
		public void UnBind<T>(string evt, Action<T> handler) => Remove(evt, handler);

		public void Add(string evt, Delegate handler)
		{
			if (!_handlers.TryGetValue(evt, out var list))
				_handlers[evt] = list = new List<Delegate>();
			// The same handler can be added twice and then runs twice per Invoke.
			list.Add(handler);
		}

		public void Remove(string evt, Delegate handler)
		{
			if (_handlers.TryGetValue(evt, out var list))
				list.Remove(handler);
		}

		public void Invoke(string evt, params object[] args)
		{
			if (!_handlers.TryGetValue(evt, out var list))
				return;
			// Iterates over a copy, so a handler may bind or unbind during the call without
			// breaking the loop.
			foreach (var handler in list.ToArray())
				Call(handler, args);
		}

		public static void Call(Delegate handler, object[] args)
		{
			var parameters = handler.Method.GetParameters();
			var values = new object[parameters.Length];
			for (int i = 0; i < values.Length; i++)
				values[i] = Convert(i < args.Length ? args[i] : null, parameters[i].ParameterType);
			try
			{
				handler.DynamicInvoke(values);
			}
			catch (TargetInvocationException e)
			{
				// Rethrows the handler's own exception with its original stack instead of the
				// reflection wrapper.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		private static object Convert(object value, Type type)
		{
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value))
				return value;
			// Other values are converted: an int 3 for an enum parameter becomes that enum's value
			// 3, and an int for a long parameter is widened. A value ChangeType cannot convert
			// throws.
			return type.IsEnum ? Enum.ToObject(type, value) : System.Convert.ChangeType(value, type);
		}
	}
}
