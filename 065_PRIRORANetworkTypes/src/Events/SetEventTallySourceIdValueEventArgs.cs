/*
 * Command that assigns a tally source id to the event with the given UniqueId; the id is a plain
 * integer sent under tag 1 of this level.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class SetEventTallySourceIdValueEventArgs : EventCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_eventTallySourceId;

        public SetEventTallySourceIdValueEventArgs(int uniqueId, int eventTallySourceId) : base(uniqueId)
        {
            // Any integer is accepted, including 0 and negative values.
            m_eventTallySourceId = eventTallySourceId;
        }

        public SetEventTallySourceIdValueEventArgs()
        {
        }

        public int EventTallySourceId
        {
            get { return m_eventTallySourceId; }
        }
    }
}
