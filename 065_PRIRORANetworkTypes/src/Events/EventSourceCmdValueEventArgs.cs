/*
 * Middle layer for commands aimed at one source of one event, adding SourceUniqueId beside the
 * inherited event id. Its tag 1 lives in its own nested level, separate from the base's tag 1.
 * Include numbers 100 to 104 identify which concrete source command a message holds.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    [KnownType(typeof(SetEventSourceTypeValueEventArgs))]
    [KnownType(typeof(DeleteEventSourceValueEventArgs))]
    [KnownType(typeof(SelectEventSourceValueEventArgs))]
    [KnownType(typeof(TestEventSourceValueEventArgs))]
    [KnownType(typeof(ConfigureEventSourceValueEventArgs))]
    [ProtoInclude(100, typeof(SetEventSourceTypeValueEventArgs))]
    [ProtoInclude(101, typeof(DeleteEventSourceValueEventArgs))]
    [ProtoInclude(102, typeof(SelectEventSourceValueEventArgs))]
    [ProtoInclude(103, typeof(ConfigureEventSourceValueEventArgs))]
    [ProtoInclude(104, typeof(TestEventSourceValueEventArgs))]
    public class EventSourceCmdValueEventArgs : EventCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_sourceUniqueId;

        public EventSourceCmdValueEventArgs(int eventUniqueId, int sourceUniqueId) : base(eventUniqueId)
        {
            m_sourceUniqueId = sourceUniqueId;
        }

        /// <summary>
        /// Leaves both ids at 0 until deserialization sets them.
        /// </summary>
        public EventSourceCmdValueEventArgs()
        {
        }

        public int SourceUniqueId
        {
            get { return m_sourceUniqueId; }
        }
    }
}
