using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace RocketGame.PilotCommon.UI
{
	/// <summary>
	/// Sets a text and shrinks its font when its visible characters would not fit.
	/// </summary>
	public class TextAutoSizer : MonoBehaviour
	{
		[SerializeField] private TMP_Text _text;
		[SerializeField] private float _maxSize = 60;
		[SerializeField] private int _fitCharacters = 12;

		public float PreferredSize => _text.fontSize;

		public void SetText(string text)
		{
			var visible = Regex.Replace(text, "<[^>]*>", "").Length;
			_text.fontSize = _maxSize * Math.Min(1f, (float)_fitCharacters / Math.Max(1, visible));
			_text.text = text;
		}
	}
}
