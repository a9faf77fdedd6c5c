/*
 * Command that switches a test of one source of one event on or off, sent as one flag under tag 1
 * of this level.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class TestEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)] 
        private bool m_on;

        public TestEventSourceValueEventArgs(int eventUniqueId, int sourceUniqueId, bool on)
            : base(eventUniqueId, sourceUniqueId)
        {
            m_on = on;
        }

        /// <summary>
        /// On stays false until a serializer sets it.
        /// </summary>
        public TestEventSourceValueEventArgs()
        {
        }

        public bool On
        {
            get { return m_on; }
        }
    }
}
