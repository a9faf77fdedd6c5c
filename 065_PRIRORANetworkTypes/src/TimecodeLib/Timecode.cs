using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// A timecode position as a frame count from zero. The frame rate is kept apart
    /// (<see cref="TimeFromTimecode"/> turns the two into hours, minutes, seconds and frames).
    /// </summary>
    [ProtoBuf.ProtoContract, DataContract]
    public class Timecode : IInputActionData
    {
        [ProtoBuf.ProtoMember(1), DataMember] readonly int m_frameNumber;

        /// <summary>
        /// For serializers only.
        /// </summary>
        Timecode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Timecode" /> class.
        /// </summary>
        public Timecode(int frameNumber)
        {
            m_frameNumber = frameNumber;
        }

        /// <summary>
        /// Gets the frame number.
        /// </summary>
        public int FrameNumber
        {
            get { return m_frameNumber; }
        }

        /// <summary>
        /// The frame number.
        /// </summary>
        public IEnumerable<int> Numbers
        {
            get { yield return m_frameNumber; }
        }

        /// <summary>
        /// Orders on the frame number; a null or non-Timecode argument sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            Timecode other = obj as Timecode;
            return other == null ? 1 : m_frameNumber.CompareTo(other.m_frameNumber);
        }

        public override bool Equals(object obj)
        {
            return obj is Timecode && CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            return m_frameNumber;
        }

        public override string ToString()
        {
            return m_frameNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
