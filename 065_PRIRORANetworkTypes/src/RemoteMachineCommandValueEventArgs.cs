/*
 * Event value carrying one remote machine command, typed as the abstract base so either concrete
 * command kind can travel in it.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract]
	[DataContract]
	public class RemoteMachineCommandValueEventArgs : ValueEventArgs
	{
		public RemoteMachineCommandValueEventArgs( RemoteMachineCommandData cmd )
		{
			CommandData = cmd;
		}

		public RemoteMachineCommandValueEventArgs( )
		{
		}

		[DataMember ]
		[ProtoMember(1)]
		public RemoteMachineCommandData CommandData
		{
			get;
			set;
		}
	}
}
