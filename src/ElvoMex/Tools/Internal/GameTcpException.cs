using System;
using org.ElvoMex.Core.Internal;

namespace org.ElvoMex.Tools.Internal
{
	/// <summary>
	/// A status other than OK in the server's answer, with the server's message.
	/// </summary>
	public class GameTcpException<T> : TcpException
	{
		public T Status { get; }

		public GameTcpException(T status, string message) : base(ETcpExceptionType.Status, message)
		{
			Status = status;
		}
	}

	/// <summary>
	/// A request made while the client has no connection.
	/// </summary>
	public class DisconnectException : Exception
	{
		public DisconnectException() : base("Not connected")
		{
		}
	}
}
