/*
 * Gives each test its own engine state. The constructor points the persistent and data paths at a
 * fresh temporary folder, resets the host, sets a 1080x2400 screen with full safe area, and
 * replaces the global and settings models before registering scenes. Dispose resets the host again
 * and deletes the folder. The assembly attribute runs tests one at a time, because they share this
 * static state.
 */
using System;
using System.IO;
using Host;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Settings;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// A fresh engine, models and scenes per test, with its persistent data in a temporary folder.
	/// </summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string Dir = Directory.CreateTempSubdirectory("rocket").FullName;

		protected EngineTest()
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Dir);
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Dir, "app", "build", "Data"));
			// Setting TEST_LOG to "1" sends the engine log to the console.
			EngineHost.LogToConsole = Environment.GetEnvironmentVariable("TEST_LOG") == "1";
			EngineHost.Reset();
			Screen.SetResolution(1080, 2400, true);
			Screen.safeArea = new Rect(0, 0, 1080, 2400);
			GlobalModel.Current = new SimpleModel();
			org.ElvoMex.Core.Utils.Settings.Model = new SimpleModel();
			org.ElvoMex.Core.Utils.Settings.Fsm = null;
			Scenes.Register();
		}

		public virtual void Dispose()
		{
			EngineHost.Reset();
			try
			{
				Directory.Delete(Dir, true);
			}
			catch (IOException)
			{
				// A connection thread may still be writing its last log line.
			}
		}

		protected static void Frames(float seconds, float deltaTime = 0.05f)
		{
			// Steps the host with a fixed delta, about seconds / deltaTime frames.
			for (float time = 0; time < seconds; time += deltaTime)
				EngineHost.Frame(deltaTime);
		}

		protected static bool Visible(string name) => HostInput.Find(name) != null;

		/// <summary>
		/// Null when the object is missing or has no TMP_Text.
		/// </summary>
		protected static string Shown(string name) => HostInput.Find(name)?.GetComponent<TMPro.TMP_Text>()?.text;
	}
}
