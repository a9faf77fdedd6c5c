using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Client's subscription request to a server; answered by ServerSubscriptionReplyArgs.
	/// </summary>
	[KnownType( typeof (ClientSubscriptionRequestArgs) )]
	[ProtoContract]
	[DataContract]
	public class ClientSubscriptionRequestArgs
	{
		[DataMember ]
		[ProtoMember(1)]
		public ServerConnectionCommand Command
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(2)]
		public ServerLocation ServerLocationFromClient
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(3)]
		public EndpointConnectionData ClientDetails
		{
			get;
			set;
		}

		public override string ToString( )
		{
			return string.Format( "{0} {1} {2}", Command, ServerLocationFromClient, ClientDetails );
		}
	}
}
