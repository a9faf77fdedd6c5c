/*
 * Destination settings payload carrying a regularity, an integer value and an inverted flag,
 * serialized under tags 1 to 3 of this class's own inheritance level. It is one settings variant
 * that ConfigureEventDestinationValueEventArgs can carry.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.EventManagement.Display;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class AfvEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly AssignerRegularity m_regularity;

        [DataMember]
        [ProtoMember(2)]
        private readonly int m_regular;

        [DataMember]
        [ProtoMember(3)]
        private bool m_inverted;

        public AfvEventDestinationSettingsValueEventArgs(
            int eventRoutingId, int destinationRoutingId,
            AssignerRegularity regularity, int regular, bool inverted)
            : base(eventRoutingId, destinationRoutingId, ModuleCreationType.Unknown)
        {
            m_regularity = regularity;
            m_regular = regular;
            m_inverted = inverted;
        }

        public AfvEventDestinationSettingsValueEventArgs()
        {
        }

        /// <summary>
        /// Fixed name for this settings variant; it is a constant and is not serialized.
        /// </summary>
        public override string SettingsClassName
        {
            get { return "AfvEventDestinationSettings"; }
        }

        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
        }

        public int Regular
        {
            get { return m_regular; }
        }

        public bool Inverted
        {
            get { return m_inverted; }
        }
    }
}
