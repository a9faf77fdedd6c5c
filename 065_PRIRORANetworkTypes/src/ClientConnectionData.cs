using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Endpoint record of a client connected to a server (protobuf subtype 101 of
	/// EndpointConnectionData).
	/// </summary>
	[KnownType( typeof (ClientConnectionData) )]
	[ProtoContract]
	[DataContract]
	public class ClientConnectionData : EndpointConnectionData
	{
		public ClientConnectionData( )
		{
		}

		/// <summary>
		/// Copies the endpoint fields, and the client fields when the source is a client record.
		/// </summary>
		public ClientConnectionData( EndpointConnectionData e )
			: base( e )
		{
			if (e is ClientConnectionData c)
			{
				ClientStatus = c.ClientStatus;
				Channel = c.Channel;
				ExecutionContext = c.ExecutionContext;
				ContactTickCount = c.ContactTickCount;
			}
		}

		[ProtoMember(1)]
		[DataMember ]
		public ClientConnectionStatus ClientStatus
		{
			get;
			set;
		}

		/// <summary>
		/// Server side only: the session channel the client connected on, and its operation
		/// context. Neither goes on the wire.
		/// </summary>
		public IContextChannel Channel
		{
			get;
			set;
		}

		public OperationContext ExecutionContext
		{
			get;
			set;
		}

		/// <summary>
		/// Server side only: Environment.TickCount of the client's last contact.
		/// </summary>
		public int ContactTickCount
		{
			get;
			set;
		}
	}
}
