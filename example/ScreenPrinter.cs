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

		public static Dictionary<string, string> Snapshot()
		{
			var shown = new Dictionary<string, string>();
			foreach (var go in EngineHost.Objects.Where(o => o.activeInHierarchy))
			{
				if (go.GetComponent<TMP_Text>() is { } text)
					shown[go.name] = $"\"{text.text}\"";
				else if (go.GetComponent<Button>() is { } button)
					shown[go.name] = button.interactable ? "button" : "button, disabled";
				else if (Windows.Contains(go.name))
					shown[go.name] = "shown";
			}

			return shown;
		}

		public void PrintChanges()
		{
			var shown = Snapshot();
			if (_scene != EngineHost.ActiveScene)
			{
				_scene = EngineHost.ActiveScene;
				Console.WriteLine($"== {_scene} ==");
			}

			foreach (var (name, value) in shown.Where(s => !_shown.TryGetValue(s.Key, out var old) || old != s.Value))
				Console.WriteLine($"  {name}: {value}");
			foreach (var name in _shown.Keys.Where(k => !shown.ContainsKey(k)))
				Console.WriteLine($"  {name}: hidden");
			_shown = shown;
		}

		public void PrintAll()
		{
			Console.WriteLine($"== {EngineHost.ActiveScene} (screen) ==");
			foreach (var (name, value) in Snapshot())
				Console.WriteLine($"  {name}: {value}");
		}
	}
}
