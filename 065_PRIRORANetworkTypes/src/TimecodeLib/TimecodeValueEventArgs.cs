using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// A timecode value from the current timecode port.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class TimecodeValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly Timecode m_timecode;

        // Serialisation constructor.
        protected TimecodeValueEventArgs()
        {
        }

        public TimecodeValueEventArgs(Timecode timecode)
        {
            m_timecode = timecode;
        }

        public Timecode Timecode => m_timecode;
    }
}
