using TMPro;
using UnityEngine;

namespace Tools.Directors
{
	/// <summary>
	/// Sets a text only when it changes; while blocked it keeps the last text asked for and sets it
	/// once unblocked.
	/// </summary>
	public class TextMPCacheSetter : MonoBehaviour
	{
		[SerializeField] private TMP_Text _text;

		private string _cache;
		private bool _block;

		public bool BlockSetText
		{
			get => _block;
			set
			{
				_block = value;
				if (!value && _cache != null)
					SetText(_cache);
			}
		}

		public void SetText(string text)
		{
			_cache = text;
			if (!_block && _text.text != text)
				_text.text = text;
		}

		public void SetColor(Color color) => _text.color = color;
	}
}
