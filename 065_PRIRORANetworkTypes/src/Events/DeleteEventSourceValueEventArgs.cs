/*
 * Command to delete one source from one event, identified by the two ids held in the base; it has
 * no fields of its own.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class DeleteEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        public DeleteEventSourceValueEventArgs(int eventUniqueId, int sourceUniqueId)
            : base(eventUniqueId, sourceUniqueId)
        {
        }

        public DeleteEventSourceValueEventArgs()
        {
        }
    }
}
