/*
 * Command that applies a destination settings object to one destination of one event. Both ids
 * travel in the base classes, and the settings go under tag 1 of this level.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class ConfigureEventDestinationValueEventArgs : EventDestinationCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private EventDestinationSettingsValueEventArgs m_settings;

        public ConfigureEventDestinationValueEventArgs(int eventUniqueId, int destinationUniqueId,
            EventDestinationSettingsValueEventArgs settings) : base(eventUniqueId, destinationUniqueId)
        {
            // Stored by reference without a null check.
            m_settings = settings;
        }

        public ConfigureEventDestinationValueEventArgs()
        {
        }

        public EventDestinationSettingsValueEventArgs Settings
        {
            get { return m_settings; }
        }
    }
}
