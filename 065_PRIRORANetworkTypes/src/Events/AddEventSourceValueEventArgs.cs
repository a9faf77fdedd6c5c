/*
 * Command to add a source to the event whose id it carries; no data beyond the inherited UniqueId.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class AddEventSourceValueEventArgs : EventCmdValueEventArgs
    {
        public AddEventSourceValueEventArgs(int uniqueId) : base(uniqueId)
        {
        }

        public AddEventSourceValueEventArgs()
        {
        }
    }
}
