using System;
using org.ElvoMex.Core.Settings;
using ZalmeNo.Internal.Proto.CubeGames;

namespace SolreTec.Common.Internal.Client
{
	/// <summary>
	/// The game's side of the client: makes its requests and receives every response.
	/// </summary>
	public interface IGameClientHandler
	{
		IObservable<PClientResponse> Request(PClientRequest request = null, bool addConnection = true);
		void ResponseHandle(PClientResponse clientResponse);
		IObservable<PClientResponse> RequestReconnect();
		IObservable<PClientResponse> RequestPin();
	}

	/// <summary>
	/// Raises the model event "OnGameEvent" for each game event in a response.
	/// </summary>
	public abstract class AGameClientModule
	{
		public virtual void OnResponseHandler(PClientResponse response)
		{
			foreach (var gameEvent in response.Events)
				Model.EventManager.Invoke("OnGameEvent", gameEvent);
		}
	}
}
