using System;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Raised when a connection changes; carries the endpoint record of that connection.
	/// </summary>
	public class ConnectionEventArgs : EventArgs
	{
		public ConnectionEventArgs( EndpointConnectionData connection )
		{
			Connection = connection;
		}

		public EndpointConnectionData Connection { get; }
	}
}
