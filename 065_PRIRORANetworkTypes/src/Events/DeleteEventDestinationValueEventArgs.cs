/*
 * Command to delete one destination from one event; both ids come from
 * EventDestinationCmdValueEventArgs, and this class adds no fields.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class DeleteEventDestinationValueEventArgs : EventDestinationCmdValueEventArgs
    {
        public DeleteEventDestinationValueEventArgs(int eventUniqueId, int destinationUniqueId)
            : base(eventUniqueId, destinationUniqueId)
        {
        }

        public DeleteEventDestinationValueEventArgs()
        {
        }
    }
}
