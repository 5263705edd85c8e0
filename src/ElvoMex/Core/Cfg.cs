/*
 * Loads a Config once, on the first use of Cfg, and derives the per-launcher info folder from it.
 */
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace org.ElvoMex.Core
{
	/// <summary>
	/// The game's settings, read from Data/settings.json shipped beside the code.
	/// </summary>
	public static class Cfg
	{
		public class Config
		{
			public string LauncherName;
			public string Version;
			public string ServerAddress;
			public string LocalServerAddress;
		}

		public static Config GameCfg { get; } = JsonSerializer.Deserialize<Config>(
			File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Data", "settings.json")),
			new JsonSerializerOptions { IncludeFields = true });

		public static string PathInfoFolderUnique => System.IO.Path.Combine(Application.persistentDataPath, "Info", GameCfg.LauncherName);
	}
}
