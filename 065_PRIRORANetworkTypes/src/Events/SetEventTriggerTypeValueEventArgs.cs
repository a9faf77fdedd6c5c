/*
 * Command that sets the trigger type of the event with the given UniqueId, carrying the new
 * EventTriggerType under tag 1 of this level.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class SetEventTriggerTypeValueEventArgs : EventCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private EventTriggerType m_newTriggerType;

        public SetEventTriggerTypeValueEventArgs(int uniqueId, EventTriggerType newTriggerType) : base(uniqueId)
        {
            m_newTriggerType = newTriggerType;
        }

        /// <summary>
        /// NewTriggerType is the enum's default until deserialization fills it.
        /// </summary>
        public SetEventTriggerTypeValueEventArgs()
        {
        }

        public EventTriggerType NewTriggerType
        {
            get { return m_newTriggerType; }
        }
    }
}
