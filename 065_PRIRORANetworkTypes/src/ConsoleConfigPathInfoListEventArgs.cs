/*
 * Event value wrapping a list of console path records for serialization. The list constructor
 * keeps the caller's list object itself, while the parameterless one creates an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[DataContract]
	[ProtoContract]
	public class ConsoleConfigPathInfoListEventArgs : ValueEventArgs
	{
		public ConsoleConfigPathInfoListEventArgs( List<ConsoleConfigPathInfo> paths )
		{
			PathConfigList = paths;
		}

		public ConsoleConfigPathInfoListEventArgs( )
		{
			PathConfigList = new List<ConsoleConfigPathInfo>();
		}

		[DataMember ]
		[ProtoMember(1)]
		public List<ConsoleConfigPathInfo> PathConfigList
		{
			get;
			private set;
		}
	}
}
