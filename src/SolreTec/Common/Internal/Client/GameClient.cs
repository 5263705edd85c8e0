/*
 * Shares one connection and matches answers to requests by id. Send puts each request in the
 * pending table under the lock before writing it. The connection's own reading task parses
 * responses, posts them to the main thread for the flags and the handler, and completes the
 * matching entry. An entry is removed once, by whichever comes first: its answer, its timeout, its
 * disposal or Close. Reconnect installs the new socket before closing the old one, so only
 * requests sent on the old socket fail with DisconnectException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Google.Protobuf;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Internal;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.SystemSrc;
using UniRx;
using ZalmeNo.Internal.Proto.CubeGames;

namespace SolreTec.Common.Internal.Client
{
	/// <summary>
	/// The game's TCP connection: length-delimited PClientRequest / PClientResponse frames, each
	/// response echoing its request's id. Responses arrive on the reading thread.
	/// </summary>
	public class GameClient
	{
		private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(5);

		private static GameClient _instance;
		/// <summary>
		/// The first access builds the client, and its constructor starts connecting at once.
		/// </summary>
		public static GameClient Instance => _instance ??= new GameClient();

		private readonly object _lock = new object();
		private readonly Dictionary<ulong, Pending> _pending = new Dictionary<ulong, Pending>();
		private TcpClient _tcp;
		/// <summary>
		/// Ids are pre-incremented under the lock, so the first request gets 1 and no two pending
		/// requests share an id.
		/// </summary>
		private ulong _lastId;
		private IGameClientHandler _handler;
		private string _token;
		/// <summary>
		/// The connect task writes this flag while Send reads it on other threads; while it is set,
		/// a failed send does not start a second reconnect.
		/// </summary>
		private volatile bool _connecting;

		private GameClient()
		{
			Reconnect();
		}

		public bool Connected => _tcp?.Connected ?? false;

		/// <summary>
		/// The device id, made once and kept in the unique info folder.
		/// </summary>
		public string Token => _token ??= LoadToken();

		private static string LoadToken()
		{
			const string key = "settings.device_id";
			if (DataSaver.IsExists(DataSaver.CombineEndPoint(Cfg.PathInfoFolderUnique, key)))
				return DataSaver.Load<string>(key);
			// Format "N" gives 32 hex digits with no hyphens; the saved token is loaded on later
			// runs.
			var token = Guid.NewGuid().ToString("N");
			DataSaver.Save(token, key);
			return token;
		}

		public void RegisterHandler(IGameClientHandler handler) => _handler = handler;

		public IObservable<PClientResponse> RequestPin() => _handler.RequestPin();

		public IObservable<PClientResponse> RequestReconnect() => _handler.RequestReconnect();

		/// <summary>
		/// Drops the connection and connects again, to the local server while "LocalServerEnable" is set.
		/// </summary>
		public void Reconnect()
		{
			var address = (GlobalModel.GetBool("LocalServerEnable") ? Cfg.GameCfg.LocalServerAddress : Cfg.GameCfg.ServerAddress).Split(':');
			var tcp = new TcpClient();
			TcpClient old;
			// The new socket is installed before the old one is closed, so new requests go to the
			// new socket and Close(old) fails only the old socket's requests.
			lock (_lock)
			{
				old = _tcp;
				_tcp = tcp;
			}

			Close(old);
			_connecting = true;
			Task.Run(() =>
			{
				try
				{
					// A connect that takes longer than 3000 ms throws, and the catch below logs
					// it.
					if (!tcp.ConnectAsync(address[0], int.Parse(address[1])).Wait(3000))
						throw new TimeoutException();
					_connecting = false;
					Log.Info($"Connected to {address[0]}:{address[1]}");
					// Read blocks this pool thread until the stream ends.
					Read(tcp);
				}
				catch (Exception e)
				{
					_connecting = false;
					Log.Warn($"Connection to {address[0]}:{address[1]} failed: {e.GetBaseException().Message}");
				}

				// This runs after a failed connect and after reading ends. It fails every request
				// still waiting on this socket, and Connected turns false once the socket is the
				// current one.
				Close(tcp);
			});
		}

		/// <summary>
		/// Checks the connection with a ping; a failed ping reconnects when asked to.
		/// </summary>
		public void UpdatePings(bool log, bool reconnect)
		{
			var sent = DateTime.Now;
			Request(new PClientRequest(), null, reconnect).Subscribe(res =>
			{
				if (log)
					Log.Info($"Ping {(DateTime.Now - sent).TotalMilliseconds:0} ms");
			}, err =>
			{
				Log.Warn($"Ping failed: {err.Message}");
				// A DisconnectException comes from Send, which has already started a reconnect
				// unless one was under way, so only timeouts and error statuses reconnect here.
				if (reconnect && err is not DisconnectException)
					Reconnect();
			});
		}

		/// <summary>
		/// Sends the request once per subscription. Without a connection it fails with
		/// DisconnectException, starting a reconnect when asked to and none is under way.
		/// </summary>
		public IObservable<PClientResponse> Request(PClientRequest request, TimeSpan? timeout = null, bool reconnect = true)
		{
			// Nothing is sent until a subscription. Each send overwrites the request's Id, Token
			// and Version.
			return new RequestObservable(observer => Send(request, timeout ?? DefaultTimeout, reconnect, observer));
		}

		private IDisposable Send(PClientRequest request, TimeSpan timeout, bool reconnect, IObserver<PClientResponse> observer)
		{
			var pending = new Pending { Client = this, Observer = observer };
			lock (_lock)
			{
				// The socket is taken under the same lock as the id, so Close can find the request
				// by its socket.
				pending.Tcp = _tcp;
				pending.Id = ++_lastId;
				_pending[pending.Id] = pending;
			}

			request.Id = pending.Id;
			request.Token = Token;
			request.Version = Cfg.GameCfg.Version;
			try
			{
				if (pending.Tcp == null || !pending.Tcp.Connected)
					throw new DisconnectException();
				// The lock on the socket stops frames sent from different threads from
				// interleaving on the stream.
				lock (pending.Tcp)
				{
					request.WriteDelimitedTo(pending.Tcp.GetStream());
				}
			}
			catch (Exception)
			{
				// The observer's OnError runs here, inside Subscribe, before the disposable is
				// returned.
				Complete(pending.Id, null, new DisconnectException());
				if (reconnect && !_connecting)
					Reconnect();
				return pending;
			}

			// If an answer came first, the entry is already gone and this does nothing; at the 5 s
			// default the message reads "No answer in 5 s".
			Task.Delay(timeout).ContinueWith(_ => Complete(pending.Id, null, new TimeoutException($"No answer in {timeout.TotalSeconds} s")));
			return pending;
		}

		private void Read(TcpClient tcp)
		{
			try
			{
				var stream = tcp.GetStream();
				while (true)
				{
					var response = PClientResponse.Parser.ParseDelimitedFrom(stream);
					MainThreadDispatcher.Post(_ => Handle(response), null);
					// Observers are called on this reading thread, so callers such as GameUpdater
					// move the answer to the main thread themselves.
					Complete(response.Id, response, Error(response));
				}
			}
			catch (Exception e) when (e is IOException or ObjectDisposedException or InvalidOperationException or Google.Protobuf.InvalidProtocolBufferException)
			{
				// These end the loop quietly. Any other exception reaches the catch in Reconnect
				// and is logged as a failed connection.
				Log.Warn("Connection closed");
			}
		}

		private void Handle(PClientResponse response)
		{
			StellarConfig.Instance.ApplyFlags(response.Flags);
			_handler?.ResponseHandle(response);
		}

		private static Exception Error(PClientResponse response)
		{
			// The transport result is checked first, then the status, then the pilot status; the
			// first one that is not Ok becomes the error.
			if (response.Result != PResult.Ok)
				return new ConnectionException(response.Result);
			if (response.Status != PStatus.Ok)
				return new GameTcpException<PStatus>(response.Status, response.Message);
			if (response.Pilot != null && response.Pilot.Status != PPilotStatus.Ok)
				return new GameTcpException<PPilotStatus>(response.Pilot.Status, response.Pilot.Message);
			return null;
		}

		/// <summary>
		/// Hands the answer or the error to the request's observer; a request already answered,
		/// timed out or disposed is left alone.
		/// </summary>
		private void Complete(ulong id, PClientResponse response, Exception error)
		{
			Pending pending;
			lock (_lock)
			{
				// Remove under the lock lets only one completion path go on for each id.
				if (!_pending.Remove(id, out pending))
					return;
			}

			// Disposal passes neither an answer nor an error, so the observer is not told
			// anything.
			if (error != null)
				pending.Observer.OnError(error);
			else if (response != null)
			{
				pending.Observer.OnNext(response);
				pending.Observer.OnCompleted();
			}
		}

		/// <summary>
		/// Closes a connection and fails the requests still waiting on it.
		/// </summary>
		private void Close(TcpClient tcp)
		{
			if (tcp == null)
				return;
			tcp.Close();
			List<Pending> waiting;
			lock (_lock)
			{
				// The list is taken under the lock; Complete then runs outside it because Complete
				// takes the lock itself and calls observers.
				waiting = _pending.Values.Where(p => p.Tcp == tcp).ToList();
			}

			waiting.ForEach(p => Complete(p.Id, null, new DisconnectException()));
		}

		private class Pending : IDisposable
		{
			public GameClient Client;
			public TcpClient Tcp;
			public ulong Id;
			public IObserver<PClientResponse> Observer;

			/// <summary>
			/// Disposing drops the entry, so a later answer or timeout finds nothing to complete.
			/// </summary>
			public void Dispose() => Client.Complete(Id, null, null);
		}

		private class RequestObservable : IObservable<PClientResponse>
		{
			private readonly Func<IObserver<PClientResponse>, IDisposable> _subscribe;

			public RequestObservable(Func<IObserver<PClientResponse>, IDisposable> subscribe) => _subscribe = subscribe;

			public IDisposable Subscribe(IObserver<PClientResponse> observer) => _subscribe(observer);
		}
	}
}
