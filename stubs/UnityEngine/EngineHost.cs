// Stand-in for the Unity engine's player loop (UnityEngine): frames, scenes, messages and coroutines.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Stand-in only: what Unity itself does, driven by the host program and tests.
	/// Frame(deltaTime): Time advances; then pending Starts, FixedUpdate, Update, coroutines, the
	/// main-thread queue, and a pending scene load. Post(action): queue for the main thread, from any
	/// thread. RegisterScene(name, build): the builder SceneManager.LoadScene runs. Pause(paused):
	/// OnApplicationPause(paused) then OnApplicationFocus(!paused). QuitRequested: set by
	/// Application.Quit. Reset(): empty scene, queue and coroutines, Time at 0, the device knobs back (for tests).
	/// Objects: live objects in creation order. ActiveScene: the loaded scene's name.
	/// Device knobs: CameraPermission, Cameras, ShowToCamera, AbsoluteURL, InstallReferrer; LastOpenedUrl records
	/// Application.OpenURL; StartLog() keeps the previous Player.log as Player-prev.log.
	/// </summary>
	public static class EngineHost
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly ConcurrentDictionary<(Type, string), MethodInfo> methods = new ConcurrentDictionary<(Type, string), MethodInfo>();
		static readonly object frameLock = new object();
		static string pendingScene;
		static bool busy;
		static Color32[] framePixels;
		static int frameWidth, frameHeight;

		public static bool CameraPermission = true;
		public static WebCamDevice[] Cameras = { new WebCamDevice { name = "back", isFrontFacing = false, availableResolutions = new[] { new Resolution { width = 640, height = 480 } } } };
		public static string AbsoluteURL = "";
		public static string InstallReferrer = "";
		public static string LastOpenedUrl;
		public static bool LogToConsole = true;

		public static bool QuitRequested { get; internal set; }
		public static string ActiveScene { get; private set; } = "";
		public static IReadOnlyList<GameObject> Objects => objects.ToArray();

		public static void Frame(float deltaTime)
		{
			busy = true;
			try
			{
				Time.deltaTime = deltaTime;
				Time.time += deltaTime;
				Time.frameCount++;
				var live = Behaviours();
				foreach (var b in live)
				{
					if (Runs(b) && !b.started)
					{
						b.started = true;
						Send(b, "Start");
					}
				}
				// FixedUpdate is sent exactly once per frame, before Update, whatever deltaTime
				// is, where Unity runs it zero or more times per frame at its fixed timestep; no
				// LateUpdate pass is run at all.
				foreach (string message in new[] { "FixedUpdate", "Update" })
				{
					foreach (var b in live)
					{
						if (Runs(b) && b.started)
						{
							Send(b, message);
						}
					}
				}
				foreach (var co in coroutines.ToArray())
				{
					if (!co.done && Ready(co))
					{
						Step(co);
					}
				}
				coroutines.RemoveAll(c => c.done);
				for (int n = queue.Count; n > 0 && queue.TryDequeue(out var action); n--)
				{
					try
					{
						action();
					}
					catch (Exception e)
					{
						Debug.LogError(e);
					}
				}
			}
			finally
			{
				busy = false;
			}
			LoadPending();
		}

		public static void Post(Action action)
		{
			queue.Enqueue(action);
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		public static void Pause(bool paused)
		{
			SendToAll("OnApplicationPause", paused);
			SendToAll("OnApplicationFocus", !paused);
		}

		public static void Reset()
		{
			DestroyAll();
			queue.Clear();
			coroutines.Clear();
			pendingScene = null;
			busy = false;
			Time.deltaTime = 0;
			Time.time = 0;
			Time.frameCount = 0;
			QuitRequested = false;
			ActiveScene = "";
			CameraPermission = true;
			AbsoluteURL = "";
			InstallReferrer = "";
			ShowToCamera(null, 0, 0);
		}

		public static void ShowToCamera(Color32[] pixels, int width, int height)
		{
			lock (frameLock)
			{
				framePixels = pixels;
				frameWidth = width;
				frameHeight = height;
			}
		}

		internal static Color32[] CameraFrame(out int width, out int height)
		{
			lock (frameLock)
			{
				width = frameWidth;
				height = frameHeight;
				return framePixels == null || width <= 0 || height <= 0 ? null : framePixels;
			}
		}

		public static void StartLog()
		{
			Debug.Rotate();
		}

		// Scenes

		internal static void LoadScene(string name)
		{
			pendingScene = name;
			if (!busy)
			{
				// Outside a frame the scene is torn down and built at once, inside this call,
				// where Unity's non-async LoadScene completes only in the next frame.
				LoadPending();
			}
		}

		static void LoadPending()
		{
			busy = true;
			try
			{
				while (pendingScene != null)
				{
					string name = pendingScene;
					pendingScene = null;
					// Every live object is destroyed, where Unity keeps objects marked with
					// DontDestroyOnLoad across a scene load.
					DestroyAll();
					ActiveScene = name;
					if (scenes.TryGetValue(name, out var build))
					{
						try
						{
							build();
						}
						catch (Exception e)
						{
							Debug.LogError(e);
						}
					}
					else
					{
						Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
					}
				}
			}
			finally
			{
				busy = false;
			}
		}

		static void DestroyAll()
		{
			foreach (var go in objects.ToArray())
			{
				DestroyObject(go);
			}
		}

		// Object tree and messages

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		static List<Behaviour> Behaviours()
		{
			return objects.ToArray().SelectMany(go => go.components.OfType<Behaviour>()).ToList();
		}

		static bool Runs(Behaviour b)
		{
			return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
		}

		static MethodInfo Find(Type type, string message, Type[] args)
		{
			return methods.GetOrAdd((type, message), _ =>
			{
				for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
				{
					var m = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
					if (m != null)
					{
						return m;
					}
				}
				return null;
			});
		}

		static void Send(Component c, string message, bool? arg = null, bool force = false)
		{
			if (c.destroyed && !force)
			{
				return;
			}
			var m = Find(c.GetType(), message, arg == null ? Type.EmptyTypes : new[] { typeof(bool) });
			if (m == null)
			{
				return;
			}
			try
			{
				object result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new object[] { arg.Value }, null);
				if (result is IEnumerator routine && c is MonoBehaviour mb)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}

		internal static void SendToAll(string message, bool? arg = null)
		{
			foreach (var b in Behaviours())
			{
				if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
				{
					Send(b, message, arg);
				}
			}
		}

		internal static void HierarchyChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now && !wasActive)
			{
				Activate(go);
			}
			else if (!now && wasActive)
			{
				Deactivate(go);
			}
		}

		static void Activate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					return;
				}
				Wake(c);
			}
			foreach (var child in go.transform.children.ToArray())
			{
				if (child.gameObject.active && go.activeInHierarchy)
				{
					Activate(child.gameObject);
				}
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (go.activeInHierarchy)
				{
					return;
				}
				Sleep(c, true);
			}
			foreach (var child in go.transform.children.ToArray())
			{
				if (child.gameObject.active && !go.activeInHierarchy)
				{
					Deactivate(child.gameObject);
				}
			}
		}

		internal static void Wake(Component c)
		{
			if (c.destroyed)
			{
				return;
			}
			if (!c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && !b.enabledSent && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.enabledSent = true;
				Send(b, "OnEnable");
			}
		}

		internal static void Sleep(Component c, bool stopCoroutines)
		{
			if (c is Behaviour b && b.enabledSent)
			{
				b.enabledSent = false;
				Send(b, "OnDisable", null, true);
			}
			if (stopCoroutines && c is MonoBehaviour mb)
			{
				StopCoroutines(mb);
			}
		}

		internal static void DestroyObject(Object obj)
		{
			if (obj == null || obj.destroyed)
			{
				return;
			}
			// The object and its components and children are torn down immediately, where Unity's
			// Object.Destroy defers the actual destruction until after the current frame's update
			// loop.
			if (obj is GameObject go)
			{
				go.destroyed = true;
				foreach (var c in go.components.ToArray())
				{
					Kill(c);
				}
				foreach (var child in go.transform.children.ToArray())
				{
					DestroyObject(child.gameObject);
				}
				go.transform.parent?.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component c)
			{
				Kill(c);
				c.gameObject.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Kill(Component c)
		{
			if (c.destroyed)
			{
				return;
			}
			c.destroyed = true;
			Sleep(c, true);
			if (c.awoken)
			{
				Send(c, "OnDestroy", null, true);
			}
		}

		// Instantiate: clone the tree inactive, copy serialized fields, then parent and activate.

		internal static T Clone<T>(T original, Transform parent) where T : Object
		{
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				return (T)original.ShallowCopy();
			}
			var map = new Dictionary<Object, Object>();
			var root = CloneTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map)
			{
				if (pair.Key is Component from)
				{
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			root.transform.SetParent(parent);
			bool before = root.activeInHierarchy;
			root.active = src.active;
			HierarchyChanged(root, before);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { active = false };
			go.transform.SetParent(parent);
			go.active = parent != null && src.active;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (var c in src.components)
			{
				if (c is Transform)
				{
					continue;
				}
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (var child in src.transform.children)
			{
				CloneTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if ((f.IsPublic || f.IsDefined(typeof(SerializeFieldAttribute), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						f.SetValue(to, Remap(f.GetValue(from), map));
					}
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
			{
				return map.TryGetValue(o, out var copy) ? copy : o;
			}
			if (value is Array array && array.Rank == 1)
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(Remap(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list)
				{
					copy.Add(Remap(item, map));
				}
				return copy;
			}
			// Values that are neither Unity objects, one-dimensional arrays nor List<T> pass
			// through unchanged, so a field holding a serializable class instance ends up shared
			// by the original and the clone, where Unity serializes it and gives the clone its own
			// copy.
			return value;
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (var co in coroutines)
			{
				if (co.owner == owner)
				{
					co.done = true;
				}
			}
		}

		static bool Ready(Coroutine co)
		{
			return co.frame < Time.frameCount && Time.time + 1e-5f >= co.resumeAt
				&& !(co.wait is Coroutine inner && !inner.done) && !(co.wait is AsyncOperation op && !op.isDone);
		}

		static void Step(Coroutine co)
		{
			co.frame = Time.frameCount;
			co.wait = null;
			co.resumeAt = 0;
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				co.done = true;
				return;
			}
			if (!more)
			{
				co.done = true;
			}
			if (co.done)
			{
				return;
			}
			object current = co.routine.Current;
			if (current is WaitForSeconds w)
			{
				co.resumeAt = Time.time + w.seconds;
			}
			else if (current is IEnumerator nested)
			{
				co.wait = co.owner.StartCoroutine(nested);
			}
			else
			{
				// Any other yield instruction, such as WaitForEndOfFrame, only waits until the
				// next frame like a null yield, where Unity resumes WaitForEndOfFrame at the end
				// of the same frame.
				co.wait = current as YieldInstruction;
			}
		}
	}
}
