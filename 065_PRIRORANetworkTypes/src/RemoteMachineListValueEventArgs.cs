/*
 * Event value carrying a list of remote machine entries. The list constructor keeps the caller's
 * list, and the parameterless one starts with an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract]
	[DataContract]
	public class RemoteMachineListValueEventArgs : ValueEventArgs
	{
		public RemoteMachineListValueEventArgs( List<RemoteMachineData> datas )
		{
			MachineDatas = datas;
		}

		public RemoteMachineListValueEventArgs( )
		{
			MachineDatas = new List<RemoteMachineData>();
		}

		[DataMember ]
		[ProtoMember(1)]
		public List<RemoteMachineData> MachineDatas
		{
			get;
			set;
		}
	}
}
