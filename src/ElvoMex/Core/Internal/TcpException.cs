using System;
using ZalmeNo.Internal.Proto.CubeGames;

namespace org.ElvoMex.Core.Internal
{
	public enum ETcpExceptionType
	{
		ResponseIsNull,
		Status,
	}

	public class TcpException : Exception
	{
		public ETcpExceptionType ErrorType { get; }

		public TcpException(ETcpExceptionType errorType, string message) : base(message)
		{
			ErrorType = errorType;
		}
	}

	/// <summary>
	/// The server refused the connection, for example as a duplicate of another one.
	/// </summary>
	public class ConnectionException : Exception
	{
		public PResult ResultConnection { get; }

		public ConnectionException(PResult result) : base($"Connection refused: {result}")
		{
			ResultConnection = result;
		}
	}
}
