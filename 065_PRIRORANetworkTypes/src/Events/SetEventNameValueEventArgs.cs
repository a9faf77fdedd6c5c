/*
 * Command that renames the event with the given UniqueId; the new name travels under tag 1 of this
 * level.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class SetEventNameValueEventArgs : EventCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private string m_newName;

        public SetEventNameValueEventArgs(int uniqueId, string newName) : base(uniqueId)
        {
            // Stored as given; null or empty names are not checked.
            m_newName = newName;
        }

        public SetEventNameValueEventArgs()
        {
        }

        public string NewName
        {
            get { return m_newName; }
        }
    }
}
