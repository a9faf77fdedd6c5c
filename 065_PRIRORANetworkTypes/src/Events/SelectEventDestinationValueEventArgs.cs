/*
 * Command to select one destination of one event, identified only by the event and destination ids
 * inherited from the base.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class SelectEventDestinationValueEventArgs : EventDestinationCmdValueEventArgs
    {
        public SelectEventDestinationValueEventArgs(int eventUniqueId, int destinationUniqueId)
            : base(eventUniqueId, destinationUniqueId)
        {
        }

        public SelectEventDestinationValueEventArgs()
        {
        }
    }
}
