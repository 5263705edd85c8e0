// Stand-in for the Unity engine (UnityEngine): object tree, components and their messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name
		{
			get => _name;
			set => _name = value;
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return EngineHost.Clone(original, parent);
		}

		public static void Destroy(Object obj)
		{
			EngineHost.DestroyObject(obj);
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		public override string ToString()
		{
			return $"{name} ({GetType().FullName})";
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			// Every object gets a RectTransform here, whereas Unity gives a new GameObject a plain
			// Transform.
			transform = new RectTransform();
			Attach(transform);
			EngineHost.Register(this);
		}

		public Transform transform { get; }
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (destroyed || active == value)
			{
				return;
			}
			bool before = activeInHierarchy;
			active = value;
			EngineHost.HierarchyChanged(this, before);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return transform;
			}
			foreach (RequireComponentAttribute req in type.GetCustomAttributes(typeof(RequireComponentAttribute), true))
			{
				if (GetComponent(req.type) == null)
				{
					AddComponent(req.type);
				}
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (activeInHierarchy)
			{
				EngineHost.Wake(c);
			}
			return c;
		}

		internal Component GetComponent(Type type)
		{
			return components.Find(type.IsInstanceOfType);
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			foreach (var c in go.components)
			{
				if (c is T t)
				{
					list.Add(t);
				}
			}
			foreach (var child in go.transform.children)
			{
				Collect(child.gameObject, list, includeInactive);
			}
		}
	}

	public class Component : Object
	{
		internal bool awoken;

		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name
		{
			get => gameObject.name;
			set => gameObject.name = value;
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal bool enabledSent;
		internal bool started;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				if (awoken && gameObject.activeInHierarchy)
				{
					if (value)
					{
						EngineHost.Wake(this);
					}
					else
					{
						EngineHost.Sleep(this, false);
					}
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			return EngineHost.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this);
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent
		{
			get => _parent;
			set => SetParent(value);
		}

		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// Local position, scale and angles stay as they are, unlike Unity's SetParent, which by
		/// default changes them to keep the world position.
		/// </summary>
		public void SetParent(Transform parent)
		{
			bool before = gameObject.activeInHierarchy;
			_parent?.children.Remove(this);
			_parent = parent;
			parent?.children.Add(this);
			EngineHost.HierarchyChanged(gameObject, before);
		}
	}

	// Anchors and pivot are taken as centred: rect and offsets follow from sizeDelta and anchoredPosition.
	public class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal,
			Vertical
		}

		public Vector2 sizeDelta;

		public Vector2 anchoredPosition
		{
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		public Vector2 offsetMin => new Vector2(localPosition.x - sizeDelta.x / 2, localPosition.y - sizeDelta.y / 2);
		public Vector2 offsetMax => new Vector2(localPosition.x + sizeDelta.x / 2, localPosition.y + sizeDelta.y / 2);
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal)
			{
				sizeDelta.x = size;
			}
			else
			{
				sizeDelta.y = size;
			}
		}
	}
}
