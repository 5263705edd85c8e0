using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	/// <summary>
	/// Runs the game in real time: Host [scene] [--link url] [--install-referrer text] [--log]. Reads touches and device events
	/// from standard input and prints what the screen shows; the game's log goes to Player.log (and
	/// to the console with --log).
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			var scene = Scenes.First;
			EngineHost.LogToConsole = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--log")
					EngineHost.LogToConsole = true;
				else if (args[i] == "--link" && i + 1 < args.Length)
					EngineHost.AbsoluteURL = args[++i];
				else if (args[i] == "--install-referrer" && i + 1 < args.Length)
					EngineHost.InstallReferrer = args[++i];
				else
					scene = args[i];
			}

			var input = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
					input.Add(line);
				input.Add("quit");
			}) { IsBackground = true }.Start();

			EngineHost.StartLog();
			Scenes.Register();
			Console.WriteLine($"Host: starting {scene}. {HostInput.Help}");
			SceneManager.LoadScene(scene);

			var screen = new ScreenPrinter();
			var clock = Stopwatch.StartNew();
			var last = TimeSpan.Zero;
			var waitUntil = TimeSpan.Zero;
			while (!EngineHost.QuitRequested)
			{
				var now = clock.Elapsed;
				if (now >= waitUntil && input.TryTake(out var command))
					waitUntil = now + HostInput.Run(command, screen);
				EngineHost.Frame((float)(now - last).TotalSeconds);
				last = now;
				screen.PrintChanges();
				Thread.Sleep(Math.Max(0, 33 - (int)(clock.Elapsed - now).TotalMilliseconds));
			}
		}
	}
}
