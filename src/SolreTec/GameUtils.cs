using System.Globalization;

namespace SolreTec
{
	/// <summary>
	/// Money values are kept in hundredths: 12345 shows as 123.45.
	/// </summary>
	public static class GameUtils
	{
		public static string FormatValue(ulong value) => FormatValue((long)value);

		public static string FormatValue(long value, string valueFormat = null, string currency = null)
		{
			var text = (value / 100m).ToString(string.IsNullOrEmpty(valueFormat) ? "0.00" : valueFormat, CultureInfo.InvariantCulture);
			return string.IsNullOrEmpty(currency) ? text : $"{text} {currency}";
		}

		public static string GetFormattedValueString(long value, string currency) => FormatValue(value, null, currency);

		/// <summary>
		/// Rich text that gives every character the same width.
		/// </summary>
		public static string FormatMonospace(string text, int size) => $"<mspace={size}>{text}</mspace>";
	}
}
