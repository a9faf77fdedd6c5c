/*
 * Pairs a client data type with a file path, and serves as the element type of the import and
 * export lists.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OfflineConfig
{
	[DataContract]
	[ProtoContract]
	public class OfflineConfigCmdData
	{
		public OfflineConfigCmdData()
		{
		}

		[DataMember, ProtoMember(1)]
		public ClientDataType DataType { get; set; }

		[DataMember, ProtoMember(2)]
		public string FilePath { get; set; }

		public override string ToString()
		{
			// Writes the type and the path separated by a space. A null path produces nothing
			// after the space.
			return string.Format("{0} {1}", DataType, FilePath);
		}
	}
}
