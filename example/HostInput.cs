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

		public static GameObject Find(string name) => EngineHost.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

		/// <summary>
		/// Clicks a visible button, or any visible object that takes clicks.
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

			var handler = go.GetComponent<IPointerClickHandler>();
			handler?.OnPointerClick(new PointerEventData());
			return handler != null;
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
