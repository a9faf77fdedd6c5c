/*
 * Abstract base for commands sent to a remote machine. protobuf-net records the concrete subclass
 * through include tags 100 (client) and 101 (server), and DataContract does so through KnownType.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract]
	[DataContract]
	[ProtoInclude( 101, typeof (RemoteServerCommandData) )]
	[KnownType( typeof (RemoteClientCommandData) )]
	[ProtoInclude( 100, typeof (RemoteClientCommandData) )]
	[KnownType( typeof (RemoteServerCommandData) )]
	public abstract class RemoteMachineCommandData
	{
		/// <summary>
		/// Copies only the IP address and component type from data, which must not be null;
		/// subclasses set Name.
		/// </summary>
		protected RemoteMachineCommandData( RemoteMachineData data )
		{
			MachineIpAddr = data.IpAddress;
			MachineComponentType = data.NetworkComponentType;
		}

		protected RemoteMachineCommandData( )
		{
		}

		[ProtoMember(1)]
		[DataMember ]
		public string MachineIpAddr
		{
			get;
			private set;
		}

		[DataMember ]
		[ProtoMember(2)]
		public string MachineComponentType
		{
			get;
			private set;
		}

		[DataMember ]
		[ProtoMember(3)]
		public string Name
		{
			get;
			protected set;
		}

		public override string ToString( )
		{
			return Name + " " + MachineIpAddr + " " + MachineComponentType;
		}
	}
}
