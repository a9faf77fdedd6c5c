/*
 * Remote machine entry for a client, adding only a user name to the shared fields.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract]
	[DataContract]
	public class RemoteClientData : RemoteMachineData
	{
		public RemoteClientData( )
		{
		}

		[ProtoMember(1)]
		[DataMember ]
		public string UserName
		{
			get;
			set;
		}
	}
}
