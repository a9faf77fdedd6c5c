using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// The source of the current timecode port, with the frame rates that source can run at.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class TimecodeSourceValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly TimecodeSource m_timecodeSource;

        // Serialisation constructor.
        protected TimecodeSourceValueEventArgs()
        {
        }

        public TimecodeSourceValueEventArgs(TimecodeSource timecodeSource)
        {
            m_timecodeSource = timecodeSource;
        }

        public TimecodeSource TimecodeSource => m_timecodeSource;

        /// <summary>
        /// The frame rates available in the source, one bit each.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public eFrameRate ValidFrameRates { get; set; }
    }
}
