// Stand-in for the Unity plug-ins Easy QRCode, VoxelBusters PermissionsKit, OneSignal, MEC and BestHTTP,
// and for the store's install-referrer service.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.CoreLibrary;
using VoxelBusters.PermissionsKit.Core;

namespace Easy_QRCode.Scanner.QRCode_Scanner
{
	public enum DeviceCamera
	{
		BestMatchToScreenSizeRatio,
		BestQuality_WorstPerformances,
		Default_BestPerformances_LowResolution
	}
}

namespace VoxelBusters.CoreLibrary
{
	public delegate void EventCallback<TResult>(TResult result, Error error);

	public class Error
	{
		public Error(string description)
		{
			Description = description;
		}

		public string Description { get; }

		public override string ToString() => Description;
	}
}

namespace VoxelBusters.PermissionsKit.Core
{
	public class PermissionRequestResult
	{
		readonly bool granted;

		internal PermissionRequestResult(bool granted)
		{
			this.granted = granted;
		}

		public bool Authorized(bool all = true) => granted;
	}
}

namespace VoxelBusters.PermissionsKit
{
	public enum Permission
	{
		USE_CAMERA,
		PUSH_NOTIFICATIONS
	}

	public class PermissionRequest
	{
		internal readonly List<Permission> permissions = new List<Permission>();
		internal bool showSettings;

		public class Builder
		{
			readonly PermissionRequest request = new PermissionRequest();

			public Builder AddPermission(Permission permission)
			{
				request.permissions.Add(permission);
				return this;
			}

			public Builder SetPurposeDescription(string description) => this;

			public Builder ShowApplicationSettingsIfDeniedOrRestricted(bool show)
			{
				request.showSettings = show;
				return this;
			}

			public PermissionRequest Build() => request;
		}
	}

	// Answers at once from the device stand-in: the camera as EngineHost.CameraPermission, the rest granted.
	// Denied with ShowApplicationSettingsIfDeniedOrRestricted, it opens the app's settings page and the app
	// goes to the background until the host resumes it.
	public static class PermissionsKit
	{
		public static void Request(PermissionRequest request, EventCallback<PermissionRequestResult> callback)
		{
			var denied = request.permissions.Where(p => p == Permission.USE_CAMERA && !EngineHost.CameraPermission).ToList();
			callback?.Invoke(new PermissionRequestResult(denied.Count == 0), denied.Count == 0 ? null : new Error("Permissions denied: " + string.Join(", ", denied)));
			if (denied.Count > 0 && request.showSettings)
			{
				Application.OpenURL("app-settings:");
				Console.WriteLine("The app's settings page is open; the app is in the background.");
				EngineHost.Pause(true);
			}
		}
	}
}

// Stand-in for the store's install-referrer service: the referrer text handed over at install, which
// is the host's --install-referrer option (EngineHost.InstallReferrer), "" without it.
namespace InstallReferrer
{
	public static class InstallReferrerClient
	{
		public static string GetReferrer() => EngineHost.InstallReferrer;
	}
}

namespace OneSignalSDK
{
	public static class OneSignal
	{
		public static string AppId { get; private set; }

		public static void Initialize(string appId)
		{
			AppId = appId;
			Debug.Log("OneSignal.Initialize: " + appId);
		}
	}
}

// A namespace reaches other assemblies only with a type in it.
namespace MEC
{
	internal static class Namespace
	{
	}
}

namespace BestHTTP
{
	internal static class Namespace
	{
	}
}
