/*
 * Carries a list of offline configuration commands for an import. The list starts empty rather
 * than null, but it can be replaced through its setter.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OfflineConfig
{
	[DataContract, ProtoContract]
	public class ImportValueEventArgs : ValueEventArgs
	{
		public ImportValueEventArgs()
		{
			ImportCmdDatas = new List<OfflineConfigCmdData>();
		}

		[ProtoMember(1), DataMember]
		public List<OfflineConfigCmdData> ImportCmdDatas { get; set; }
	}
}
