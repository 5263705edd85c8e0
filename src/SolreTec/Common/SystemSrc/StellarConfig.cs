using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core.Settings;
using ZalmeNo.Internal.Proto.CubeGames;

namespace SolreTec.Common.SystemSrc
{
	/// <summary>
	/// The server's flags in the global model: "Maintenance", "BlockDevice" and so on, with their
	/// messages under the same name plus "Message". A flag is written when the server turns it on or off.
	/// </summary>
	public class StellarConfig
	{
		private static readonly (string key, string field)[] Flags =
		{
			("maintenance", "Maintenance"),
			("block_device", "BlockDevice"),
			("mobile_client_disable", "MobileClientDisable"),
			("update_available", "UpdateAvailable"),
			("games_changed", "GamesChanged"),
			("lang_changed", "LangChanged"),
		};

		public static StellarConfig Instance { get; } = new StellarConfig();

		private readonly HashSet<string> _serverFlags = new HashSet<string>();

		public void ApplyFlags(IEnumerable<PClientFlag> flags)
		{
			var on = flags.ToDictionary(f => f.Key, f => f.Value);
			foreach (var (key, field) in Flags)
			{
				var isOn = on.TryGetValue(key, out var message);
				if (isOn && GlobalModel.GetString(field + "Message") != message)
					GlobalModel.Set(field + "Message", message);
				if (isOn == _serverFlags.Contains(key))
					continue;

				if (isOn)
					_serverFlags.Add(key);
				else
					_serverFlags.Remove(key);
				GlobalModel.Set(field, isOn);
			}
		}

		public void ResetFlags()
		{
			_serverFlags.Clear();
			foreach (var (_, field) in Flags)
			{
				GlobalModel.Set(field, false);
				GlobalModel.Set(field + "Message", "");
			}
		}
	}
}
