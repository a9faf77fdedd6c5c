/*
 * Command that applies a source settings object to one source of one event. The two ids travel in
 * the base classes, and the settings go under tag 1 of this level.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class ConfigureEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private EventSourceSettingsValueEventArgs m_settings;

        public ConfigureEventSourceValueEventArgs(int eventUniqueId, int sourceUniqueId,
            EventSourceSettingsValueEventArgs settings) : base(eventUniqueId, sourceUniqueId)
        {
            // Kept by reference; null is accepted as given.
            m_settings = settings;
        }

        public ConfigureEventSourceValueEventArgs()
        {
        }

        public EventSourceSettingsValueEventArgs Settings
        {
            get { return m_settings; }
        }
    }
}
