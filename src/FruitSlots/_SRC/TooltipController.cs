using UnityEngine;

namespace FruitSlots._SRC
{
	/// <summary>
	/// A win tooltip, laid out by its rect.
	/// </summary>
	public class TooltipController : MonoBehaviour
	{
		public RectTransform rectTransform => (RectTransform)transform;
	}
}
