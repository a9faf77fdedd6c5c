/*
 * Remote machine entry for a server, adding its model name and flags for being connected and for
 * awaiting a password.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract]
	[DataContract]
	public class RemoteServerData : RemoteMachineData
	{
		public RemoteServerData( )
		{
		}

		[ProtoMember(1)]
		[DataMember ]
		public string ModelName
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(2)]
		public bool Connected
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(3)]
		public bool AwaitingPassword
		{
			get;
			set;
		}
	}
}
