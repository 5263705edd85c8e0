/*
 * Looks up a translation by key and formats it when arguments are given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace org.ElvoMex.Core.Translation
{
	/// <summary>
	/// Translations from Data/translations.json; an unknown key returns the key.
	/// </summary>
	public static class Text
	{
		private static Dictionary<string, string> _texts;

		public static string Get(string key, params object[] args)
		{
			// Loaded on the first call. If reading fails, _texts stays null and the next call
			// tries again.
			_texts ??= JsonSerializer.Deserialize<Dictionary<string, string>>(
				File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Data", "translations.json")));
			var text = _texts.TryGetValue(key, out var value) ? value : key;
			// Without arguments no formatting happens, so braces stay as written. With arguments,
			// "Win {0}" and 5 give "Win 5".
			return args.Length > 0 ? string.Format(text, args) : text;
		}
	}
}
