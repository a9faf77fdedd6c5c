/*
 * Abstract base for a remote machine entry: name, address, component type, status, group and its
 * commands. Include tags 100 and 101 let serializers restore the client or server subclass.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[DataContract]
	[KnownType( typeof (RemoteClientData) )]
	[KnownType( typeof (RemoteServerData) )]
	[ProtoContract]
	[ProtoInclude( 101, typeof (RemoteServerData) )]
	[ProtoInclude( 100, typeof (RemoteClientData) )]
	public abstract class RemoteMachineData
	{
		/// <summary>
		/// Starts with an empty command list so ToString can enumerate it.
		/// </summary>
		protected RemoteMachineData( )
		{
			Commands = new List<RemoteMachineCommandData>();
		}

		[DataMember ]
		[ProtoMember(1)]
		public string Name
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(2)]
		public string IpAddress
		{
			get;
			set;
		}

		[ProtoMember(3)]
		[DataMember ]
		public string NetworkComponentType
		{
			get;
			set;
		}

		[ProtoMember(4)]
		[DataMember ]
		public string Statusinfo
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(5)]
		public string NetworkGroup
		{
			get;
			set;
		}

		[DataMember ]
		[ProtoMember(6)]
		public List<RemoteMachineCommandData> Commands
		{
			get;
			set;
		}

		/// <summary>
		/// Commands must be non-null here. Each name is padded with spaces on both sides, so
		/// commands A and B give " A  B ".
		/// </summary>
		public override string ToString( )
		{
			var sb = new StringBuilder( );
			foreach (var cmd in Commands)
			{
				sb.Append( " " + cmd.Name + " " );
			}
			return String.Format( "{0} {1} {2} {3} cmds={4}", Name, IpAddress, NetworkComponentType, Statusinfo, sb );

		}
	}
}
