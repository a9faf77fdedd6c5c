/*
 * Command to add a destination to the event whose id it carries; it adds no data beyond the
 * inherited UniqueId.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class AddEventDestinationValueEventArgs : EventCmdValueEventArgs
    {
        public AddEventDestinationValueEventArgs(int uniqueId) : base(uniqueId)
        {
        }

        public AddEventDestinationValueEventArgs()
        {
        }
    }
}
