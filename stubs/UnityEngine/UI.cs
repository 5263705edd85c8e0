// Stand-in for Unity's UI, events, event system and scene manager (UnityEngine.UI, .Events, .EventSystems, .SceneManagement, .Android).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture texture;

		public void SetNativeSize()
		{
			if (texture != null)
			{
				// Unity also scales by uvRect and sets anchorMax to anchorMin; this stub sets only
				// the texture size.
				rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
			}
		}
	}

	public class Button : Behaviour
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
		public bool interactable = true;
	}

	public class LayoutElement : Behaviour
	{
		public float minHeight;
	}

	public class GridLayoutGroup : Behaviour
	{
		/// <summary>
		/// Unity defaults this to 2 and keeps it at least 1; here it is 0, unchecked.
		/// </summary>
		public int constraintCount;
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);

		public void Invoke()
		{
			foreach (var call in listeners.ToArray())
			{
				call();
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public class PointerEventData
	{
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = EngineHost.ActiveScene };
		public static void LoadScene(string sceneName) => EngineHost.LoadScene(sceneName);
	}
}

// A namespace reaches other assemblies only with a type in it.
namespace UnityEngine.Android
{
	internal static class Namespace
	{
	}
}
