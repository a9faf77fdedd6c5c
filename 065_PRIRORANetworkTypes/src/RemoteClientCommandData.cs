/*
 * A client connection command aimed at a remote machine. The base copies the machine's IP address
 * and component type, and this class adds the command, a descriptive name and an optional slot
 * index.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract]
	[DataContract]
	public class RemoteClientCommandData : RemoteMachineCommandData
	{
		public RemoteClientCommandData( RemoteMachineData data, ClientConnectionCommand cmd, string descriptiveName )
			:
				base( data )
		{
			ConnectionCommand = cmd;
			Name = descriptiveName;
		}

		public RemoteClientCommandData( )
		{
		}

		[DataMember ]
		[ProtoMember(1)]
		public ClientConnectionCommand ConnectionCommand
		{
			get;
			private set;
		}

		[ProtoMember(2)]
		[DataMember ]
		public int? SlotAssignmentIndex
		{
			get;
			set;
		}

		/// <summary>
		/// An unset slot prints as null; a set slot is formatted in invariant culture.
		/// </summary>
		public override string ToString( )
		{
			return String.Format(
				"{0} cmd={1} slot={2}",
				base.ToString( ), ConnectionCommand, SlotAssignmentIndex.HasValue ? SlotAssignmentIndex.Value.ToString(CultureInfo.InvariantCulture): "null" );
		}
	}
}
