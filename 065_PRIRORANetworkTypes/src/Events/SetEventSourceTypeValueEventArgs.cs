/*
 * Command that changes the type of one source of one event to NewType, sent under tag 1 of this
 * level next to the inherited ids.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class SetEventSourceTypeValueEventArgs : EventSourceCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private EventSourceType m_newType;

        public SetEventSourceTypeValueEventArgs(int eventUniqueId, int sourceUniqueId, EventSourceType newType) :
            base(eventUniqueId, sourceUniqueId)
        {
            m_newType = newType;
        }

        /// <summary>
        /// NewType keeps the enum's default until a serializer fills it.
        /// </summary>
        public SetEventSourceTypeValueEventArgs()
        {
        }

        public EventSourceType NewType
        {
            get { return m_newType; }
        }
    }
}
