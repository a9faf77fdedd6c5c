/*
 * File metadata for an offline configuration file, adding the client type and client name under
 * tags 1 and 2 of this level.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata
{
    [ProtoContract]
    [DataContract]
    public class OfflineConfigFileMetadata : FileMetadata
    {
        public OfflineConfigFileMetadata()
        {
        }

        [ProtoMember(1)]
        [DataMember]
        public ClientDataType ClientType { get; set; }

        [ProtoMember(2)]
        [DataMember]
        public string ClientName { get; set; }
    }
}
