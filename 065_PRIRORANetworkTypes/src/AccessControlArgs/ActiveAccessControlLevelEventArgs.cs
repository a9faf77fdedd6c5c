/*
 * Event payload pairing an FppIndex with the access-level values active for it.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    [DataContract]
    [ProtoContract]
    public class ActiveAccessControlLevelEventArgs : ValueEventArgs
    {
        public ActiveAccessControlLevelEventArgs(int fppIndex, AccessControlLevelValues activeLevel)
        {
            FppIndex = fppIndex;
            ActiveAccessControlLevel = activeLevel;
        }

        /// <summary>
        /// Left empty for serializers: FppIndex starts at 0 and ActiveAccessControlLevel at null
        /// until they are filled.
        /// </summary>
        public ActiveAccessControlLevelEventArgs()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public int FppIndex { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public AccessControlLevelValues ActiveAccessControlLevel { get; private set; }
    }
}
