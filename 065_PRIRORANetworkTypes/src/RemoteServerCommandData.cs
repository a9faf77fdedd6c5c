/*
 * Server connectivity command for a remote machine. The base copies the machine's IP address and
 * component type, and this class stores the command and name. ConnectionPassword is set separately
 * after construction.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[DataContract]
	[ProtoContract]
	public class RemoteServerCommandData : RemoteMachineCommandData
	{
		public RemoteServerCommandData( RemoteMachineData machine, ServerConnectivityCommand cmd, string name )
			:
				base( machine )
		{
			ConnectionCommand = cmd;
			Name = name;
		}

		public RemoteServerCommandData( )
		{
		}

		[ProtoMember(1)]
		[DataMember ]
		public ServerConnectivityCommand ConnectionCommand
		{
			get;
			private set;
		}

		[ProtoMember(2)]
		[DataMember ]
		public string ConnectionPassword
		{
			get;
			set;
		}
	}
}
