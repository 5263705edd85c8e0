/*
 * Registers each scene name with EngineHost together with a builder, and provides the helpers
 * every builder uses. Build creates the root inactive, runs the builder, then activates the root.
 * Child, Window, Label and Button add named objects under a parent; Window also records the name
 * for ScreenPrinter. Set writes component fields by reflection.
 */
using System;
using System.Reflection;
using SolreTec.Common;
using SolreTec.Common.SystemSrc.CommonScenes;
using SolreTec.Common.SystemSrc.Tools;
using SolreTec.RocketGameMobile;
using SolreTec.RocketGameMobile._SRC.MobileSystem;
using SolreTec.RocketGameMobile.MobileSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// The scenes, built as Unity loads them: objects and components first, serialized fields set,
	/// then the scene's root activated (Awake, OnEnable).
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Name of the scene to start with; it matches the "Launcher" registration below.
		/// </summary>
		public const string First = "Launcher";

		public static void Register()
		{
			EngineHost.RegisterScene("Launcher", Launcher);
			EngineHost.RegisterScene("Update", Update);
			EngineHost.RegisterScene("WrongLauncher", () => Build("WrongLauncher", root => root.AddComponent<WrongLauncherMain>()));
			EngineHost.RegisterScene("Relauncher", () => Build("Relauncher", root => root.AddComponent<Relauncher>()));
			EngineHost.RegisterScene("Mobile_Lobby", Lobby);
			EngineHost.RegisterScene("LauncherPin", LauncherPin);
			EngineHost.RegisterScene("Disconnect", Disconnect);
			// The shared select-game scene uses CommonUtils.SceneSelectGameLoad both as its
			// registered name and as its root's name.
			EngineHost.RegisterScene(CommonUtils.SceneSelectGameLoad, () => Build(CommonUtils.SceneSelectGameLoad, root =>
			{
				root.AddComponent<SelectGameLoadMain>();
				Label(root, "Loading", "Loading...");
			}));
			EngineHost.RegisterScene(Game, RocketGame);
		}

		private static void Launcher() => Build("Launcher", root =>
		{
			root.AddComponent<MobileLauncherMain>();
			root.AddComponent<MobileScreenAwakeController>();
			root.AddComponent<LogSaver>();
			root.AddComponent<MobileNativeInitializer>();
			root.AddComponent<MobileLobbyGameClientRegister>();
			root.AddComponent<MobileDeepLinkReader>();
			root.AddComponent<InstallReferrerManager>();
			Label(root, "Logo", "Rocket");
		});

		private static void Update() => Build("Update", root =>
		{
			Label(root, "UpdateTitle", "A new version is available");
			Child(root, "UpdateButton").AddComponent<MobileUpdateButton>();
			Set(root.AddComponent<SystemCheckerInfo>(),
				("_tProcessor", Label(root, "Processor")), ("_tSystem", Label(root, "System")), ("_tRam", Label(root, "Ram")));
		});

		/// <summary>
		/// Builds the scene under an inactive root and then activates it.
		/// </summary>
		private static void Build(string scene, Action<GameObject> build)
		{
			var root = new GameObject(scene);
			// While the root is inactive, components added by the builder get neither Awake nor
			// OnEnable, so Set can fill their fields first. Activating at the end runs those
			// messages with every field already in place.
			root.SetActive(false);
			build(root);
			root.SetActive(true);
		}

		public static GameObject Child(GameObject parent, string name, bool active = true)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			// A child marked active under an inactive root stays inactive in the hierarchy until
			// the root turns on.
			go.SetActive(active);
			return go;
		}

		public static GameObject Window(GameObject parent, string name, bool active = false)
		{
			// The name goes into a set, so ScreenPrinter reports any active object with that name
			// as "shown", including other windows with the same name.
			ScreenPrinter.Windows.Add(name);
			return Child(parent, name, active);
		}

		/// <summary>
		/// A window shown while a model field is set.
		/// </summary>
		public static GameObject Window(GameObject parent, string name, SceneBinder binder, string key, bool global = false)
		{
			var window = Window(parent, name);
			binder.Active(window, key, global);
			return window;
		}

		public static TMP_Text Label(GameObject parent, string name, string text = "")
		{
			var label = Child(parent, name).AddComponent<TMP_Text>();
			label.text = text;
			return label;
		}

		public static Button Button(GameObject parent, string name, Action click = null)
		{
			var button = Child(parent, name).AddComponent<Button>();
			if (click != null)
				button.onClick.AddListener(() => click());
			return button;
		}

		/// <summary>
		/// Sets serialized fields, private ones included, as a scene file does.
		/// </summary>
		public static T Set<T>(T component, params (string field, object value)[] fields)
		{
			foreach (var (name, value) in fields)
			{
				FieldInfo field = null;
				// Walks from the runtime type up through its base types, because GetField with
				// NonPublic does not return private fields declared in a base class.
				for (var type = component.GetType(); field == null && type != null; type = type.BaseType)
					field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				// A name that no type in the chain declares leaves field null, and this line
				// throws NullReferenceException. A value of the wrong type makes SetValue throw.
				field!.SetValue(component, value);
			}

			return component;
		}
	}
}
