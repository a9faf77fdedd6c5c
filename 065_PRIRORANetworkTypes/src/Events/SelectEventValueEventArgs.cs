/*
 * Command to select the event with the given UniqueId; it carries no data of its own.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class SelectEventValueEventArgs : EventCmdValueEventArgs
    {
        public SelectEventValueEventArgs(int uniqueId) : base(uniqueId)
        {
        }

        public SelectEventValueEventArgs()
        {
        }
    }
}
