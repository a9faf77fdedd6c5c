/*
 * Command to select one source of one event; it carries just the two ids kept in
 * EventSourceCmdValueEventArgs and adds no fields.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class SelectEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        public SelectEventSourceValueEventArgs(int eventUniqueId, int sourceUniqueId)
            : base(eventUniqueId, sourceUniqueId)
        {
        }

        public SelectEventSourceValueEventArgs()
        {
        }
    }
}
