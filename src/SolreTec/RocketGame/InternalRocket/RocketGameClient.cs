using System;
using org.ElvoMex.Core.Settings;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.CubeGames;

namespace SolreTec.RocketGame.InternalRocket
{
	/// <summary>
	/// Sends the rocket game's requests inside a PClientRequest, by default for one player of the
	/// current referrer.
	/// </summary>
	public class RocketGameClient
	{
		public static RocketGameClient Instance { get; } = new RocketGameClient();

		public IObservable<PClientResponse> Request(PPilotGameRequest game, PClientRequest client, bool reconnect)
		{
			client ??= new PClientRequest
			{
				Module = PModule.PGamesPilot,
				PlayersCount = new PPlayersCount { PlayerCount = 1 },
				Referrer = GlobalModel.GetLong("ReferrerId"),
			};
			client.Pilot = game;
			return GameClient.Instance.Request(client, null, reconnect);
		}
	}
}
