/*
 * Middle layer for commands aimed at one destination of one event; it adds DestinationUniqueId
 * beside the inherited event id. protobuf-net writes each inheritance level as its own nested
 * message, so this level's tag 1 does not collide with the base's tag 1. Include numbers 100 to
 * 104 pick the concrete destination command.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    [KnownType(typeof(SetEventDestinationTypeValueEventArgs))]
    [KnownType(typeof(DeleteEventDestinationValueEventArgs))]
    [KnownType(typeof(SelectEventDestinationValueEventArgs))]
    [KnownType(typeof(TestEventDestinationValueEventArgs))]
    [KnownType(typeof(ConfigureEventDestinationValueEventArgs))]
    [ProtoInclude(100, typeof(SetEventDestinationTypeValueEventArgs))]
    [ProtoInclude(101, typeof(DeleteEventDestinationValueEventArgs))]
    [ProtoInclude(102, typeof(SelectEventDestinationValueEventArgs))]
    [ProtoInclude(103, typeof(ConfigureEventDestinationValueEventArgs))]
    [ProtoInclude(104, typeof(TestEventDestinationValueEventArgs))]
    public class EventDestinationCmdValueEventArgs : EventCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_destinationUniqueId;

        public EventDestinationCmdValueEventArgs(int eventUniqueId, int destinationUniqueId) : base(eventUniqueId)
        {
            m_destinationUniqueId = destinationUniqueId;
        }

        /// <summary>
        /// Protected, so only subclasses and serializers create an empty instance.
        /// </summary>
        protected EventDestinationCmdValueEventArgs()
        {
        }

        public int DestinationUniqueId
        {
            get { return m_destinationUniqueId; }
        }
    }
}
