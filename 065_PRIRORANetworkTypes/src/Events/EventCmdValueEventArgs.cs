/*
 * Root of the event command messages: every command carries the target event's UniqueId under tag
 * 1, and subclasses add their own data. KnownType entries let DataContractSerializer accept the
 * listed subclasses where this base type is declared. Each ProtoInclude number tells protobuf-net
 * which subclass a message holds.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// The include numbers are part of the wire format, so changing or reusing one makes peers
    /// built with different numbers read a message as the wrong subclass.
    /// </summary>
    [ProtoContract]
    [DataContract]
    [KnownType(typeof(SetEventNameValueEventArgs))]
    [KnownType(typeof(SelectEventValueEventArgs))]
    [KnownType(typeof(SetEventTypeValueEventArgs))]
    [KnownType(typeof(AddEventSourceValueEventArgs))]
    [KnownType(typeof(AddEventDestinationValueEventArgs))]
    [KnownType(typeof(SetEventTriggerTypeValueEventArgs))]
    [KnownType(typeof(DeleteEventValueEventArgs))]
    [KnownType(typeof(EventSourceCmdValueEventArgs))]
    [KnownType(typeof(EventDestinationCmdValueEventArgs))]
    [KnownType(typeof(SetEventTallySourceIdValueEventArgs))]
    [ProtoInclude(100, typeof(SetEventNameValueEventArgs))]
    [ProtoInclude(101, typeof(SetEventTypeValueEventArgs))]
    [ProtoInclude(102, typeof(SelectEventValueEventArgs))]
    [ProtoInclude(103, typeof(AddEventSourceValueEventArgs))]
    [ProtoInclude(104, typeof(AddEventDestinationValueEventArgs))]
    [ProtoInclude(105, typeof(EventSourceCmdValueEventArgs))]
    [ProtoInclude(106, typeof(EventDestinationCmdValueEventArgs))]
    [ProtoInclude(107, typeof(SetEventTriggerTypeValueEventArgs))]
    [ProtoInclude(108, typeof(DeleteEventValueEventArgs))]
    [ProtoInclude(109, typeof(SetEventTallySourceIdValueEventArgs))]
    public class EventCmdValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_uniqueId;

        public EventCmdValueEventArgs(int uniqueId)
        {
            m_uniqueId = uniqueId;
        }

        /// <summary>
        /// Leaves UniqueId at 0 until a serializer fills it.
        /// </summary>
        public EventCmdValueEventArgs()
        {
        }

        public int UniqueId
        {
            get { return m_uniqueId; }
        }
    }
}
