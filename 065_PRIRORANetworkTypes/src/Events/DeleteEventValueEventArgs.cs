/*
 * Command to delete the event whose UniqueId it carries; it adds nothing to the base.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class DeleteEventValueEventArgs : EventCmdValueEventArgs
    {
        public DeleteEventValueEventArgs(int eventUniqueId) : base(eventUniqueId)
        {
        }

        public DeleteEventValueEventArgs()
        {
        }
    }
}
