/*
 * Keeps the last snapshot of active objects with their display values and prints only the
 * differences. A snapshot shows a text's content, a button as enabled or disabled, or "shown" for
 * a name that Window registered. PrintChanges compares against the previous snapshot and starts
 * over when the scene changes. PrintAll prints a fresh snapshot without touching the saved one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Prints what the screen shows: the scene, its visible texts, buttons and windows, as they change.
	/// </summary>
	public class ScreenPrinter
	{
		public static readonly HashSet<string> Windows = new HashSet<string>();

		private Dictionary<string, string> _shown = new Dictionary<string, string>();
		private string _scene;

		private Dictionary<string, GameObject> _objects = new Dictionary<string, GameObject>();

		public static Dictionary<string, string> Snapshot() => Snapshot(new Dictionary<string, GameObject>());

		private static Dictionary<string, string> Snapshot(Dictionary<string, GameObject> objects)
		{
			var shown = new Dictionary<string, string>();
			var seen = new Dictionary<string, int>();
			foreach (var go in EngineHost.Objects.Where(o => o.activeInHierarchy))
			{
				seen[go.name] = seen.GetValueOrDefault(go.name) + 1;
				// Repeated names get a count, so the second active "Loading" becomes "Loading#2".
				// Only active objects are counted, so after the first one hides, the same key can
				// name a different object.
				var name = seen[go.name] > 1 ? $"{go.name}#{seen[go.name]}" : go.name;
				if (go.GetComponent<TMP_Text>() is { } text)
					shown[name] = $"\"{text.text}\"";
				else if (go.GetComponent<Button>() is { } button)
					shown[name] = button.interactable ? "button" : "button, disabled";
				else if (Windows.Contains(go.name))
					shown[name] = "shown";
				objects[name] = go;
			}

			return shown;
		}

		/// <summary>
		/// Prints what appeared or changed, and what was hidden while its parent stays on the screen.
		/// </summary>
		public void PrintChanges()
		{
			var objects = new Dictionary<string, GameObject>();
			var shown = Snapshot(objects);
			if (_scene != EngineHost.ActiveScene)
			{
				_scene = EngineHost.ActiveScene;
				_shown.Clear();
				Console.WriteLine($"== {_scene} ==");
			}

			foreach (var (name, value) in shown.Where(s => !_shown.TryGetValue(s.Key, out var old) || old != s.Value))
				Console.WriteLine($"  {name}: {value}");
			// A vanished entry prints as hidden only while its old parent is still active. A root
			// object has no parent and is never reported, nor is a child whose parent disappeared
			// too.
			foreach (var name in _shown.Keys.Where(k => !shown.ContainsKey(k) && _objects[k].transform.parent is { gameObject.activeInHierarchy: true }))
				Console.WriteLine($"  {name}: hidden");
			_shown = shown;
			_objects = objects;
		}

		public void PrintAll()
		{
			Console.WriteLine($"== {EngineHost.ActiveScene} (screen) ==");
			foreach (var (name, value) in Snapshot())
				Console.WriteLine($"  {name}: {value}");
		}
	}
}
