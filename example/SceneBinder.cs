using System;
using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// What a scene's own binders do: show a window or a text from a model field, bound at Start
	/// (after the scene's main component made its model) and unbound with the scene.
	/// </summary>
	public class SceneBinder : MonoBehaviour
	{
		private readonly List<Action> _binds = new List<Action>();
		private readonly List<(EventManager events, string name, Action<object> handler)> _bound = new();

		public void Active(GameObject target, string key, bool global = false) =>
			Bind(key, global, value => target.SetActive(value is true));

		public void Text(TMP_Text target, string key, bool global = false) =>
			Bind(key, global, value => target.text = value?.ToString() ?? "");

		public void Interactable(Button target, string key) => Bind(key, false, value => target.interactable = value is true);

		public void Bind(string key, bool global, Action<object> apply)
		{
			_binds.Add(() =>
			{
				var model = global ? GlobalModel.Current : org.ElvoMex.Core.Utils.Settings.Model;
				model.EventManager.Bind(Constants.OnChanged(key), apply);
				_bound.Add((model.EventManager, Constants.OnChanged(key), apply));
				apply(model.Get<object>(key));
			});
		}

		private void Start() => _binds.ForEach(b => b());

		private void OnDestroy() => _bound.ForEach(b => b.events.UnBind(b.name, b.handler));
	}
}
