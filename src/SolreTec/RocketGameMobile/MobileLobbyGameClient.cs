/*
 * A lazily created singleton that wraps the shared GameClient for the mobile lobby. Requests can
 * carry a subscribe connection for all game modules, and their replies are observed on the main
 * thread. Incoming responses are passed to each client module in _modules. RequestReconnect goes
 * through that connection path with an OTP request, while RequestPin calls GameClient directly
 * without a connection.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using SolreTec.RocketGameMobile._SRC.MobileLobby.Internal;
using ZalmeNo.Internal.Proto.CubeGames;
using UniRx;
using UnityEngine;

namespace SolreTec.RocketGameMobile
{
	public class MobileLobbyGameClient : IGameClientHandler
	{
		private static MobileLobbyGameClient _instance;
		public static MobileLobbyGameClient Instance => _instance ??= new MobileLobbyGameClient();
		
		private readonly List<AGameClientModule> _modules;

		public MobileLobbyGameClient()
		{
			_modules = new List<AGameClientModule>
			{
				new MobileLobbyClientModule(),
			};
		}

		public IObservable<PClientResponse> Request(PClientRequest request = null, bool addConnection = true)
		{
			// A null request becomes an empty one so the connection can still be attached.
			request ??= new PClientRequest();
			
			if (addConnection)
				request.Connection = new PConnection()
				{
					Type = PRequestType.Subscribe,
					Modules = { PModule.PGamesUnknownOrAll }
				};
			
			return GameClient.Instance
				.Request(request, null, addConnection)
				.ObserveOnMainThread()
				.Select(res => res);
		}
		
		public void ResponseHandle(PClientResponse clientResponse)
		{
			// Each module sees every response, in list order.
			_modules.ForEach(m => m.OnResponseHandler(clientResponse));
		}

		public IObservable<PClientResponse> RequestReconnect()
		{
			return Request(new PClientRequest() { Otp = new PMobileOTP()});
		}

		public IObservable<PClientResponse> RequestPin()
		{
			return GameClient.Instance.Request(new PClientRequest() { Module = PModule.PGamesUnknownOrAll }, null, false);
		}
	}
}
