using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// Timecode frame rate type.
    /// </summary>
    [ProtoBuf.ProtoContract, DataContract]
    public class CFrameRate : ICloneable
    {
        /// <summary>
        /// Frames per day and drop frames per minute are serialized too, so a receiver gets them
        /// without recalculating.
        /// </summary>
        [ProtoBuf.ProtoMember(1), DataMember] readonly int m_frameRate;
        [ProtoBuf.ProtoMember(2), DataMember] readonly bool m_isDropFrame;
        [ProtoBuf.ProtoMember(3), DataMember] int m_framesPerDay;
        [ProtoBuf.ProtoMember(4), DataMember] int m_dropFramesPerMin;

        /// <summary>
        /// Creates a new object that is a copy of this instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // A shallow copy is complete here because every field is a value type.
            return MemberwiseClone();
        }

        /// <summary>
        /// The default frame rate is hard coded as a 25 fps non drop frame rate.
        /// </summary>
        public static readonly CFrameRate DefaultFrameRate = new CFrameRate(eFrameRate.FPS25);

        /// <summary>
        /// Frame rate value.
        /// </summary>
        public int FrameRate
        {
            get { return m_frameRate; }
        }

        /// <summary>
        /// Boolean which tells if the rate is a drop frame variant.
        /// </summary>
        public bool IsDropFrame
        {
            get { return m_isDropFrame; }
        }

        /// <summary>
        /// Number of frames in a day for this frame rate. 
        /// </summary>
        public int FramesPerDay
        {
            get { return m_framesPerDay; }
            private set { m_framesPerDay = value; }
        }

        /// <summary>
        /// Number of rolling frames per minute. 
        /// </summary>
        public int DropFramesPerMin
        {
            get { return m_dropFramesPerMin; }
            private set { m_dropFramesPerMin = value; }
        }

        /// <summary>
        /// The frame rate as a double.
        /// </summary>
        /// <remarks>
        /// There exists another type called eFrameRate. The CFrameRate is a class that gives a few more options and options as to what this enum means.  
        /// </remarks>
        public double AsDouble()
        {
            // Drop frame means the rate divided by 1.001, e.g. 30 DF gives about 29.97.
            return IsDropFrame ? m_frameRate / 1.001 : m_frameRate;
        }

        /// <summary>
        /// Converts this instance to the matching <see cref="eFrameRate"/> value.
        /// </summary>
        public eFrameRate ToEnum()
        {
            // Any rate other than 24, 25 or 30 maps to FPS25, which is also the default.
            switch (FrameRate)
            {
                case 24:
                    return IsDropFrame ? eFrameRate.FPS24df : eFrameRate.FPS24;

                case 25:
                    return IsDropFrame ? eFrameRate.FPS25df : eFrameRate.FPS25;

                case 30:
                    return IsDropFrame ? eFrameRate.FPS30df : eFrameRate.FPS30;

                default:
                    return eFrameRate.FPS25;
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="CFrameRate" /> class.
        /// </summary>
        /// <param name="frameRate">The frame rate.</param>
        /// <param name="isDropFrame">if set to <c>true</c> [is drop frame].</param>
        public CFrameRate(int frameRate, bool isDropFrame)
        {
            // Only 24, 25 and 30 are accepted; any other rate falls back to 25 non-drop, and the
            // drop flag passed in is discarded too.
            m_frameRate = frameRate;
            m_isDropFrame = isDropFrame;

            //validate
            switch (m_frameRate)
            {
                case 24:
                case 25:
                case 30:
                    break;

                default:
                    m_frameRate = DefaultFrameRate.FrameRate;
                    m_isDropFrame = DefaultFrameRate.IsDropFrame;
                    break;
            }

            CalcVariables();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CFrameRate" /> class.
        /// </summary>
        /// <param name="frameRate">The frame rate.</param>
        public CFrameRate(eFrameRate frameRate)
        {
            // Unlike the integer constructor, an unknown enum value throws here instead of falling
            // back.
            switch (frameRate)
            {
                case eFrameRate.FPS24:
                    m_frameRate = 24;
                    m_isDropFrame = false;
                    break;
                case eFrameRate.FPS25:
                    m_frameRate = 25;
                    m_isDropFrame = false;
                    break;
                case eFrameRate.FPS30:
                    m_frameRate = 30;
                    m_isDropFrame = false;
                    break;
                case eFrameRate.FPS24df:
                    m_frameRate = 24;
                    m_isDropFrame = true;
                    break;
                case eFrameRate.FPS25df:
                    m_frameRate = 25;
                    m_isDropFrame = true;
                    break;
                case eFrameRate.FPS30df:
                    m_frameRate = 30;
                    m_isDropFrame = true;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("frameRate");
            }

            CalcVariables();
        }

        /// <summary>
        /// For serializers only; all fields stay zero until they are filled.
        /// </summary>
        public CFrameRate()
        {

        }

        /// <summary>
        /// Calculates certain variables.
        /// </summary>
        void CalcVariables()
        {
            // The non-drop count is a day of seconds, e.g. 30 fps gives 30 * 86400 = 2,592,000.
            FramesPerDay = FrameRate * 60 * 60 * 24;

            if (IsDropFrame)
            {
                // Rounds the rate over 15, e.g. 30 * 0.066666 rounds to 2; 24 and 25 also round to
                // 2.
                DropFramesPerMin = (int)Math.Round((FrameRate * 0.066666));
                // 1296 is 24 hours times the 54 minutes per hour that drop frames, so 30 DF gives
                // 2,592,000 - 2,592 = 2,589,408.
                FramesPerDay -= DropFramesPerMin * 1296;
            }
        }

        /// <summary>
        /// Returns the type name and the frame rate.
        /// </summary>
        public override string ToString()
        {
            return FrameRate + (IsDropFrame ? " DF" : "");
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var p = obj as CFrameRate;
            // The cast to object calls the reference check directly instead of the overloaded ==
            // operator.
            if ((object)p == null)
            {
                return false;
            }

            // The overloaded operator compares rate and drop flag, so two separate instances with
            // the same values are equal.
            return (this == p);
        }

        public bool Equals(CFrameRate p)
        {
            return (this == p);
        }

        public override int GetHashCode()
        {
            // The double depends only on the rate and the drop flag, the same two values ==
            // compares, so equal rates hash alike.
            return this.AsDouble().GetHashCode();
        }

        public static bool operator ==(CFrameRate a, CFrameRate b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            
            // Derived members are not compared; they follow from these two.
            return (a.FrameRate == b.FrameRate && a.IsDropFrame == b.IsDropFrame);
        }

        public static bool operator !=(CFrameRate a, CFrameRate b)
        {
            return !(a == b);
        }
    }
}
