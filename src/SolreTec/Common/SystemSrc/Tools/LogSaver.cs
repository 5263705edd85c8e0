/*
 * At Awake, moves the previous player log into a per-launcher archive folder under a timestamped
 * name. It first deletes the oldest archive when 20 or more exist. Any failure is only logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using org.ElvoMex.Core;
using UnityEngine;

namespace SolreTec.Common.SystemSrc.Tools
{
	public class LogSaver : MonoBehaviour
	{
		private const string LogPathFolder = "Last_Logs";
		private const string LogFileName = "Player-prev.log";
		private string _logMainPath;
		private string _logSavePath;

		private string LogSaveFileName => "LastLog_" + Cfg.GameCfg.LauncherName;

		private const int MaxCount = 20;

		public void Awake()
		{
			_logMainPath = Path.Combine(Application.persistentDataPath, LogFileName);
			// Archives are matched by containing LogSaveFileName, which includes the launcher
			// name, so each launcher keeps its own count.
			_logSavePath = Path.Combine(Cfg.PathInfoFolderUnique, LogPathFolder);
			SaveLogs();
		}

		private void SaveLogs()
		{
			try
			{
				if (!File.Exists(_logMainPath))
					return;

				//Create folder if not exists
				if (!Directory.Exists(_logSavePath))
					Directory.CreateDirectory(_logSavePath);

				//delete old
				List<string> paths = Directory.GetFiles(_logSavePath).Where(f => f.Contains(LogSaveFileName)).ToList();
				// The yyyy-MM-dd_HH-mm-ss stamp sorts as text in time order, so paths[0] is the
				// oldest archive.
				paths.Sort();
				if (paths.Count >= MaxCount)
					File.Delete(paths[0]);

				//Move log file
				string date = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
				File.Move(_logMainPath, Path.Combine(_logSavePath, LogSaveFileName + "_" + date + ".log"));
			}
			catch (Exception e)
			{
				Log.Error($"Log Save Error {e}");
			}
		}
	}
}
