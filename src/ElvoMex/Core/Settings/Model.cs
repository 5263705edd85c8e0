using System.Collections.Generic;
using org.ElvoMex.Core.Model;

namespace org.ElvoMex.Core.Settings
{
	public interface IModelSource
	{
		static abstract SimpleModel Current { get; }
	}

	/// <summary>
	/// Static access to one model, named by the class that derives from it.
	/// </summary>
	public abstract class StaticModel<TSource> where TSource : IModelSource
	{
		public static EventManager EventManager => TSource.Current.EventManager;
		public static void Set(string key, object value) => TSource.Current.Set(key, value);
		public static void SilentSet(string key, object value) => TSource.Current.SilentSet(key, value);
		public static void Refresh(string key) => TSource.Current.Refresh(key);
		public static T Get<T>(string key, T defaultValue = default) => TSource.Current.Get(key, defaultValue);
		public static List<T> GetList<T>(string key, List<T> defaultValue) => TSource.Current.GetList(key, defaultValue);
		public static long GetLong(string key, long defaultValue = 0) => TSource.Current.GetLong(key, defaultValue);
		public static int GetInt(string key, int defaultValue = 0) => TSource.Current.GetInt(key, defaultValue);
		public static bool GetBool(string key, bool defaultValue = false) => TSource.Current.GetBool(key, defaultValue);
		public static string GetString(string key, string defaultValue = null) => TSource.Current.GetString(key, defaultValue);
	}

	/// <summary>
	/// The current scene's model (Settings.Model).
	/// </summary>
	public sealed class Model : StaticModel<Model>, IModelSource
	{
		public static SimpleModel Current => Utils.Settings.Model;
	}

	/// <summary>
	/// The model that lives across scenes.
	/// </summary>
	public sealed class GlobalModel : StaticModel<GlobalModel>, IModelSource
	{
		public static SimpleModel Current { get; set; } = new SimpleModel();
	}

	/// <summary>
	/// The current scene's state machine (Settings.Fsm).
	/// </summary>
	public static class Fsm
	{
		public static void Invoke(string evt, params object[] args) => Utils.Settings.Fsm?.Invoke(evt, args);
	}
}
