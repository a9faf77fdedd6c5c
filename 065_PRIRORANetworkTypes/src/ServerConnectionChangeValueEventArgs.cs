/*
 * Event value pairing a server IP address with a server connectivity command; both are set through
 * public setters.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract]
	[DataContract]
	public class ServerConnectionChangeValueEventArgs : ValueEventArgs
	{
		public ServerConnectionChangeValueEventArgs( )
		{
		}

		[ProtoMember(1)]
		[DataMember ]
		public string ServerIpAddress
		{
			get;
			set;
		}

		[ProtoMember(2)]
		[DataMember ]
		public ServerConnectivityCommand Command
		{
			get;
			set;
		}
	}
}
