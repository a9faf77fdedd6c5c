using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// A timecode port and a source on it: the port's uid and name, and the source (or the set of
    /// sources it offers).
    /// </summary>
    [ProtoContract, DataContract]
    public class TimecodeSource
    {
        [ProtoMember(1), DataMember] private readonly int m_portId;
        [ProtoMember(2), DataMember] private readonly string m_portName;
        [ProtoMember(3), DataMember] private readonly TimecodeSourceNames m_source;

        /// <summary>
        /// For serializers only.
        /// </summary>
        private TimecodeSource()
        {
        }

        public TimecodeSource(int portId, string portName, TimecodeSourceNames source)
        {
            m_portId = portId;
            m_portName = portName;
            m_source = source;
        }

        /// <summary>
        /// The uid of the timecode port.
        /// </summary>
        public int PortId => m_portId;

        /// <summary>
        /// The name of the timecode port.
        /// </summary>
        public string PortName => m_portName;

        public TimecodeSourceNames Source => m_source;
    }
}
