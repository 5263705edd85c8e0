using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZXing;
using ZXing.QrCode;

namespace Host
{
	/// <summary>
	/// The player's side: touches, the camera and the app's pause, typed one per line.
	/// </summary>
	public static class HostInput
	{
		public const string Help = "Type: touch <object> | qr <text> | qr | pause | resume | camera deny|allow | screen | wait <seconds> | quit";

		/// <summary>
		/// Runs one typed line; returns how long to wait before the next one.
		/// </summary>
		public static TimeSpan Run(string line, ScreenPrinter screen)
		{
			var parts = line.Trim().Split(' ', 2);
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "touch":
					if (!Touch(arg))
						Console.WriteLine($"Nothing to touch named {arg}");
					break;
				case "qr":
					ShowQr(arg);
					break;
				case "pause":
				case "resume":
					EngineHost.Pause(parts[0] == "pause");
					break;
				case "camera":
					EngineHost.CameraPermission = arg != "deny";
					break;
				case "screen":
					screen.PrintAll();
					break;
				case "wait":
					return TimeSpan.FromSeconds(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
				case "quit":
					Application.Quit();
					break;
				case "":
					break;
				default:
					Console.WriteLine(Help);
					break;
			}

			return TimeSpan.Zero;
		}

		/// <summary>
		/// A visible object by the name the screen shows: "name", or "name#2" for the second of that name.
		/// </summary>
		public static GameObject Find(string name)
		{
			var parts = name.Split('#');
			var nth = parts.Length > 1 ? int.Parse(parts[1]) : 1;
			return EngineHost.Objects.Where(o => o.name == parts[0] && o.activeInHierarchy).Skip(nth - 1).FirstOrDefault();
		}

		/// <summary>
		/// Clicks a visible button, or the nearest object up the tree that takes clicks.
		/// </summary>
		public static bool Touch(string name)
		{
			var go = Find(name);
			if (go == null)
				return false;
			if (go.GetComponent<Button>() is { } button)
			{
				if (button.interactable)
					button.onClick.Invoke();
				else
					Console.WriteLine($"{name} is disabled");
				return true;
			}

			for (var t = go.transform; t != null; t = t.parent)
			{
				if (t.GetComponent<IPointerClickHandler>() is { } handler)
				{
					handler.OnPointerClick(new PointerEventData());
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Puts a QR code holding the text before the camera; no text takes it away.
		/// </summary>
		public static void ShowQr(string text)
		{
			if (text.Length == 0)
			{
				EngineHost.ShowToCamera(null, 0, 0);
				return;
			}

			var data = new BarcodeWriterPixelData
			{
				Format = BarcodeFormat.QR_CODE,
				Options = new QrCodeEncodingOptions { Width = 300, Height = 300, Margin = 2 },
			}.Write(text);
			var pixels = new Color32[data.Width * data.Height];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = new Color32(data.Pixels[i * 4 + 2], data.Pixels[i * 4 + 1], data.Pixels[i * 4], 255);
			EngineHost.ShowToCamera(pixels, data.Width, data.Height);
		}
	}
}
