/*
 * Event payload carrying an observable collection of access-level descriptors as protobuf and
 * DataContract member 1.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    [DataContract]
    [ProtoContract]
    public class AccessLevelDescriptorsEventArgs : ValueEventArgs
    {
        public AccessLevelDescriptorsEventArgs(ObservableCollection<AccessLevelDescriptor> accessLevels)
        {
            AccessLevels = accessLevels;
        }

        /// <summary>
        /// Defaults to an empty collection; the public setter lets callers replace it.
        /// </summary>
        public AccessLevelDescriptorsEventArgs()
        {
            AccessLevels = new ObservableCollection<AccessLevelDescriptor>();
        }

        [DataMember]
        [ProtoMember(1)]
        public ObservableCollection<AccessLevelDescriptor> AccessLevels { get; set; }
    }
}
