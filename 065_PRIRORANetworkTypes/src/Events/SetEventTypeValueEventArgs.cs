/*
 * Command that changes the type of the event with the given UniqueId; NewType travels under tag 1
 * of this class's level.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class SetEventTypeValueEventArgs : EventCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private EventType m_newType;

        public SetEventTypeValueEventArgs(int uniqueId, EventType newType) : base(uniqueId)
        {
            // Stored without a range check on the enum value.
            m_newType = newType;
        }

        public SetEventTypeValueEventArgs()
        {
        }

        public EventType NewType
        {
            get { return m_newType; }
        }
    }
}
