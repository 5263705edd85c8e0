/*
 * Holds screen, quality and music settings and moves them between a JSON file two folders above
 * the data path, PlayerPrefs and the running engine. FirstSaveFileFromPrefs seeds the file from
 * PlayerPrefs only if no file exists, falling back to current screen values where prefs are
 * missing. LoadFile reads the file back, and ApplySettings pushes the values to Screen,
 * QualitySettings and the global BgSoundEnable flag.
 */
using JetBrains.Annotations;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools.Internal;
using UnityEngine;
using File = System.IO.File;

namespace SolreTec.Common.SystemSrc.CommonScenes.ScreenSettings
{
	[System.Serializable]
	public class ScreenSelectorSettings
	{
		public const string ScreenFileName = "screen.settings";

		public const string KeyWidth = "width";
		public const string KeyHeight = "height";
		public const string KeyQuality = "quality";
		public const string KeyFullscreen = "fullscreen";
		public const string KeyMusic = "music";

		/// <summary>
		/// JsonUtility writes these public fields under their names, so renaming one stops existing
		/// files from loading that value.
		/// </summary>
		public int Width;
		public int Height;
		public int Quality;
		public bool Fullscreen;
		public bool Music;

		public static string PathToScreenFile => System.IO.Path.Combine(Application.dataPath, "..", "..", ScreenFileName);

		public static bool FileExists()
		{
			return DataSaver.IsExists(PathToScreenFile);
		}

		[CanBeNull]
		public static ScreenSelectorSettings? LoadFile()
		{
			// Returns null both when the file is absent and when reading or parsing fails.
			if (FileExists())
				try
				{
					return JsonUtility.FromJson<ScreenSelectorSettings>(File.ReadAllText(PathToScreenFile));
				}
				catch (System.Exception e)
				{
					Log.Error("Fail to load screenSelector file: " + e.Message + "\n" + e.StackTrace);
				}

			return null;
		}

		public void SaveFile()
		{
			try
			{
				File.WriteAllText(PathToScreenFile, JsonUtility.ToJson(this));
			}
			catch (System.Exception e)
			{
				Log.Error("Fail to save screen selector: " + e.Message + "\n" + e.StackTrace);
			}
		}

		#region Prefs

		public void SavePrefsSettings()
		{
			PlayerPrefs.SetInt(KeyWidth, Width);
			PlayerPrefs.SetInt(KeyHeight, Height);
			PlayerPrefs.SetInt(KeyQuality, Quality);
			// PlayerPrefs has no bool type, so flags are stored as 1 or 0 and read back as equal
			// to 1.
			PlayerPrefs.SetInt(KeyFullscreen, Fullscreen ? 1 : 0);
			PlayerPrefs.SetInt(KeyMusic, Music ? 1 : 0);
			PlayerPrefs.Save();
		}

		public void LoadPrefs()
		{
			Width = PlayerPrefs.GetInt(KeyWidth, Screen.width);
			Height = PlayerPrefs.GetInt(KeyHeight, Screen.height);
			Quality = PlayerPrefs.GetInt(KeyQuality, QualitySettings.GetQualityLevel());
			Fullscreen = PlayerPrefs.GetInt(KeyFullscreen, Screen.fullScreen ? 1 : 0) == 1;
			Music = PlayerPrefs.GetInt(KeyMusic, 0) == 1;
		}

		public static void FirstSaveFileFromPrefs()
		{
			if (!FileExists())
			{
				var set = new ScreenSelectorSettings();
				set.LoadPrefs();
				set.SaveFile();
			}
		}

		#endregion

		public void ApplySettings()
		{
			Screen.SetResolution(Width, Height, Fullscreen);
			QualitySettings.SetQualityLevel(Quality);
			GlobalModel.Set("BgSoundEnable", Music);
		}
	}
}
