using System;
using System.Collections.Generic;

namespace org.ElvoMex.Core.Model
{
	/// <summary>
	/// Key-value store whose Set raises OnChanged(key) with the new value.
	/// </summary>
	public class SimpleModel
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public EventManager EventManager { get; } = new EventManager();

		public void Set(string key, object value)
		{
			_values[key] = value;
			Refresh(key);
		}

		public void SilentSet(string key, object value) => _values[key] = value;

		public void Refresh(string key) => EventManager.Invoke(Constants.OnChanged(key), Get<object>(key));

		/// <summary>
		/// Returns the default when the key is missing or holds null or another type.
		/// </summary>
		public T Get<T>(string key, T defaultValue = default) =>
			_values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;

		public List<T> GetList<T>(string key, List<T> defaultValue) => Get(key, defaultValue);

		public long GetLong(string key, long defaultValue = 0) =>
			_values.TryGetValue(key, out var value) && value != null ? Convert.ToInt64(value) : defaultValue;

		public int GetInt(string key, int defaultValue = 0) => (int)GetLong(key, defaultValue);

		public bool GetBool(string key, bool defaultValue = false) => Get(key, defaultValue);

		public string GetString(string key, string defaultValue = null) => Get(key, defaultValue);
	}
}
