/*
 * Command that switches a test of one destination of one event on or off, carried as a single flag
 * under tag 1 of this level.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class TestEventDestinationValueEventArgs : EventDestinationCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private bool m_on;

        public TestEventDestinationValueEventArgs(int eventUniqueId, int destinationUniqueId, bool on)
            : base(eventUniqueId, destinationUniqueId)
        {
            m_on = on;
        }

        /// <summary>
        /// On defaults to false.
        /// </summary>
        public TestEventDestinationValueEventArgs()
        {
        }

        public bool On
        {
            get { return m_on; }
        }
    }
}
