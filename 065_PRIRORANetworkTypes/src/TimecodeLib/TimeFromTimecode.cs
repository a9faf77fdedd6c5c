using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// Time from timecode type.
    /// </summary>
    [ProtoBuf.ProtoContract, DataContract]
    public class TimeFromTimecode
    {
        /// <summary>
        /// The fields are bytes, so a component above 255 wraps on the casts below.
        /// </summary>
        [ProtoBuf.ProtoMember(1), DataMember] readonly byte m_hours;
        [ProtoBuf.ProtoMember(2), DataMember] readonly byte m_minutes;
        [ProtoBuf.ProtoMember(3), DataMember] readonly byte m_seconds;
        [ProtoBuf.ProtoMember(4), DataMember] readonly byte m_frames;
        [ProtoBuf.ProtoMember(5), DataMember] readonly CFrameRate m_frameRate;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeFromTimecode" /> class.
        /// </summary>
        public TimeFromTimecode(CFrameRate frameRate, Timecode timecode)
            : this(frameRate, timecode.FrameNumber)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeFromTimecode" /> class.
        /// </summary>
        public TimeFromTimecode(CFrameRate frameRate, int frameNumber)
        {
            // The rate is not null-checked; its FrameRate must be non-zero or the divisions below
            // throw.
            m_frameRate = frameRate;

            int intHours, intMinutes;

            if (m_frameRate.IsDropFrame)
            {
                //get drop frames per min for this frame rate type
                int dropFramesPerMin = m_frameRate.DropFramesPerMin;

                //non drop frames per min
                int framesPerMinust = m_frameRate.FrameRate * 60 - dropFramesPerMin;

                //effective frames per ten min taking into acount dropping frames
                //- dropframesperstandardhour
                int framesPerTenMin = framesPerMinust * 10 + dropFramesPerMin;

                //calculate frame number ready for the algorithm (10min frame set)
                int tenMinSets = frameNumber / framesPerTenMin;
                // Example at 30 DF: 2 drops per minute, 1798 frames per dropping minute, and
                // 17,982 frames per ten-minute block.
                int leftOverFrames = frameNumber % framesPerTenMin; //remainder

                //calculate balance of frames making 10min set
                //note adding frames for each extra complete min in 10min set
                frameNumber += (leftOverFrames > dropFramesPerMin) ? dropFramesPerMin * 9 * tenMinSets +
                    dropFramesPerMin * ((leftOverFrames - dropFramesPerMin) / framesPerMinust) : 
                    dropFramesPerMin * 9 * tenMinSets;

                //note this calculation does not work with partial frames
            }

            //get frames
            m_frames = (byte)(frameNumber % m_frameRate.FrameRate);
            // From here on, drop frame and non-drop share the same plain arithmetic on the
            // adjusted count.
            int intSecondsTotal = frameNumber / m_frameRate.FrameRate;

            //get seconds
            m_seconds = (byte)(intSecondsTotal % 60);

            // Gives the same result as intSecondsTotal / 60, since the integer divisions are taken
            // in turn.
            int intMinutesTotal = frameNumber / m_frameRate.FrameRate / 60;
            intMinutes = intMinutesTotal % 60;

            //get minutes
            m_minutes = (byte)intMinutes;

            //get hours
            intHours = intMinutesTotal / 60;

            // Hours are not wrapped at 24, so frame numbers past one day give hours of 24 or more.
            m_hours = (byte)intHours;
        }

        /// <summary>
        /// For serializers only; the frame rate stays null, so ToMilliseconds and ToString need a
        /// filled instance.
        /// </summary>
        public TimeFromTimecode()
        {
            
        }

        /// <summary>
        /// Gets the hours.
        /// </summary>
        public byte Hours
        {
            get { return m_hours; }
        }

        /// <summary>
        /// Gets the minutes.
        /// </summary>
        public byte Minutes
        {
            get { return m_minutes; }
        }

        /// <summary>
        /// Gets the seconds.
        /// </summary>
        public byte Seconds
        {
            get { return m_seconds; }
        }

        /// <summary>
        /// Gets the mframes.
        /// </summary>
        /// <value>
        /// The frames.
        /// </value>
        public byte Frames
        {
            get { return m_frames; }
        }

        /// <summary>
        /// Returns this instance as milliseconds.
        /// </summary>
        public int ToMilliseconds()
        {
            // Frame length is integer milliseconds, e.g. 40 at 25 fps but 33 at 30 fps, so frames
            // are rounded down.
            return Hours * 3600000 + Minutes * 60000 + Seconds * 1000 + Frames * (1000 / m_frameRate.FrameRate);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The separator before frames is ";" for drop frame and ":" otherwise, e.g.
            // "00:01:00;02".
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}{3}{4}", Hours.ToString("D2", CultureInfo.InvariantCulture), Minutes.ToString("D2", CultureInfo.InvariantCulture), Seconds.ToString("D2", CultureInfo.InvariantCulture), (m_frameRate.IsDropFrame) ? ";" : ":", Frames.ToString("D2", CultureInfo.InvariantCulture));
        }
    }
}
