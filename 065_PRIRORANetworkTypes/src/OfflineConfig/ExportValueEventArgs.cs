/*
 * Carries a list of offline configuration commands for an export. The list starts empty rather
 * than null, but it can be replaced through its setter.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OfflineConfig
{
	[ProtoContract]
	[DataContract]
	public class ExportValueEventArgs : ValueEventArgs
	{
		public ExportValueEventArgs()
		{
			ExportCmdDatas = new List<OfflineConfigCmdData>();
		}

		[DataMember, ProtoMember(1)]
		public List<OfflineConfigCmdData> ExportCmdDatas { get; set; }
	}
}
