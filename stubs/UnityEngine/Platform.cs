// Stand-in for the Unity engine (UnityEngine): time, screen, application, preferences, JSON, log and system info.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		static Rect? _safeArea;

		/// <summary>
		/// Fixed starting size rather than the display's; unlike Unity these can be set, and
		/// SetResolution takes effect at once.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 2400;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static Rect safeArea
		{
			get => _safeArea ?? new Rect(0, 0, width, height);
			set => _safeArea = value;
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum UserAuthorization
	{
		WebCam = 1,
		Microphone = 2
	}

	public static class Application
	{
		/// <summary>
		/// Read from an environment variable or a folder under the working directory and created on
		/// each read, unlike Unity's per-platform folder.
		/// </summary>
		public static string persistentDataPath => Folder("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Directory.GetCurrentDirectory(), "PersistentData"));
		public static string dataPath => Folder("UNITY_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "Data"));
		public static string absoluteURL => EngineHost.AbsoluteURL;
		public static int targetFrameRate { get; set; } = -1;

		static string Folder(string variable, string fallback)
		{
			string path = Environment.GetEnvironmentVariable(variable);
			path = Path.GetFullPath(string.IsNullOrEmpty(path) ? fallback : path);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void Quit()
		{
			// Unlike a Unity player, the process goes on: a first call only sends
			// OnApplicationQuit, saves PlayerPrefs and prints a line.
			if (EngineHost.QuitRequested)
			{
				return;
			}
			EngineHost.QuitRequested = true;
			EngineHost.SendToAll("OnApplicationQuit");
			PlayerPrefs.Flush();
			Console.WriteLine("Application.Quit");
		}

		public static void OpenURL(string url)
		{
			EngineHost.LastOpenedUrl = url;
			Console.WriteLine("OpenURL: " + url);
		}

		public static bool HasUserAuthorization(UserAuthorization mode)
		{
			// Microphone always counts as granted, and RequestUserAuthorization finishes at once
			// for any mode without asking the user, unlike Unity.
			return mode != UserAuthorization.WebCam || EngineHost.CameraPermission;
		}

		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
		{
			return new AsyncOperation { isDone = true };
		}
	}

	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static Dictionary<string, int> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		/// <summary>
		/// Ints only, kept as JSON in the persistent data folder and reloaded when that folder
		/// changes; an unreadable file gives empty prefs.
		/// </summary>
		static Dictionary<string, int> Values()
		{
			string file = FilePath;
			if (values == null || loadedFrom != file)
			{
				loadedFrom = file;
				try
				{
					values = JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(file)) ?? new Dictionary<string, int>();
				}
				catch (Exception)
				{
					values = new Dictionary<string, int>();
				}
			}
			return values;
		}

		public static void SetInt(string key, int value)
		{
			lock (gate)
			{
				Values()[key] = value;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			lock (gate)
			{
				return Values().TryGetValue(key, out int value) ? value : defaultValue;
			}
		}

		public static void DeleteAll()
		{
			lock (gate)
			{
				Values().Clear();
			}
		}

		internal static void Flush()
		{
			if (values != null)
			{
				Save();
			}
		}

		public static void Save()
		{
			lock (gate)
			{
				File.WriteAllText(FilePath, JsonSerializer.Serialize(Values()));
			}
		}
	}

	public static class JsonUtility
	{
		// Public fields only, as Unity serializes them; properties are left out.
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver
			{
				Modifiers =
				{
					info =>
					{
						if (info.Kind != JsonTypeInfoKind.Object)
						{
							return;
						}
						for (int i = info.Properties.Count - 1; i >= 0; i--)
						{
							if (info.Properties[i].AttributeProvider is not FieldInfo)
							{
								info.Properties.RemoveAt(i);
							}
						}
					}
				}
			}
		};

		public static string ToJson(object obj)
		{
			return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
		}

		public static T FromJson<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, options);
		}
	}

	public static class Debug
	{
		static readonly object gate = new object();
		static string rotatedIn;

		public static void Log(object message)
		{
			Write(message, Console.Out);
		}

		public static void LogWarning(object message)
		{
			Write(message, Console.Out);
		}

		public static void LogError(object message)
		{
			Write(message, Console.Error);
		}

		static void Write(object message, TextWriter console)
		{
			string text = message?.ToString() ?? "Null";
			lock (gate)
			{
				if (EngineHost.LogToConsole)
					console.WriteLine(text);
				try
				{
					string folder = Application.persistentDataPath;
					if (folder != rotatedIn)
					{
						Rotate();
					}
					File.AppendAllText(Path.Combine(folder, "Player.log"), text + Environment.NewLine);
				}
				catch (Exception)
				{
				}
			}
		}

		internal static void Rotate()
		{
			lock (gate)
			{
				string folder = Application.persistentDataPath;
				rotatedIn = folder;
				string log = Path.Combine(folder, "Player.log");
				if (File.Exists(log))
				{
					File.Move(log, Path.Combine(folder, "Player-prev.log"), true);
				}
			}
		}
	}

	public static class SystemInfo
	{
		static string _processorType;

		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

		public static string processorType
		{
			get
			{
				if (_processorType == null)
				{
					try
					{
						foreach (string line in File.ReadLines("/proc/cpuinfo"))
						{
							if (line.StartsWith("model name"))
							{
								_processorType = line.Substring(line.IndexOf(':') + 1).Trim();
								break;
							}
						}
					}
					catch (Exception)
					{
					}
					_processorType ??= $"{RuntimeInformation.ProcessArchitecture} ({Environment.ProcessorCount} cores)";
				}
				return _processorType;
			}
		}
	}

	public static class QualitySettings
	{
		static int level;

		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index) => level = index;
	}
}
