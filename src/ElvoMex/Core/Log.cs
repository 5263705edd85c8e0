namespace org.ElvoMex.Core
{
	public static class Log
	{
		public static void Debug(string message) => UnityEngine.Debug.Log(message);
		public static void Info(string message) => UnityEngine.Debug.Log(message);
		public static void Warn(string message) => UnityEngine.Debug.LogWarning(message);
		public static void Error(object message) => UnityEngine.Debug.LogError(message);
	}

	public static class Constants
	{
		/// <summary>
		/// The model event raised when a key's value is set.
		/// </summary>
		public static string OnChanged(string key) => "On" + key + "Changed";
	}
}
