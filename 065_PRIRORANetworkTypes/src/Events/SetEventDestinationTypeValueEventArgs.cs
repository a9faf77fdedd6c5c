/*
 * Command that changes the type of one destination of one event to NewType, serialized under tag 1
 * of this class's level beside the inherited ids.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class SetEventDestinationTypeValueEventArgs : EventDestinationCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private EventDestinationType m_newType;

        public SetEventDestinationTypeValueEventArgs(int eventUniqueId, int destinationUniqueId,
            EventDestinationType newType) : base(eventUniqueId, destinationUniqueId)
        {
            m_newType = newType;
        }

        /// <summary>
        /// NewType stays at the enum's default value until deserialization sets it.
        /// </summary>
        public SetEventDestinationTypeValueEventArgs()
        {
        }

        public EventDestinationType NewType
        {
            get { return m_newType; }
        }
    }
}
