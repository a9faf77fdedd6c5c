using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Settings that control the fader crossfade.
    /// </summary>
    [ProtoContract]
    [System.Runtime.Serialization.DataContract]
    public struct CrossfadeSettings
    {
        /// <summary>
        /// Seconds from the start of the IR.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(1)]
        private double m_startTime;

        [ProtoMember(2)]
        [System.Runtime.Serialization.DataMember]
        private double m_duration;

        [ProtoMember(3)]
        [System.Runtime.Serialization.DataMember]
        private double m_switchAt;

        /// <summary>
        /// Gets or sets the start time to use (seconds from the start of the IR)
        /// </summary>
        public double StartTime
        {
            get { return (m_startTime); }
            set { m_startTime = value; }
        }

        /// <summary>
        /// Gets or sets the duration (seconds from feed start)
        /// </summary>
        public double Duration
        {
            get { return m_duration; }
            set { m_duration = value; }
        }

        /// <summary>
        /// Gets or sets when to switch the feed over (no interpolation) in seconds from the start of the feed.
        /// </summary>
        public double SwitchAt
        {
            get { return m_switchAt; }
            set { m_switchAt = value; }
        }

        /// <summary>
        /// Gets the maximum crossfade time in seconds.
        /// </summary>
        /// <returns>The maximum crossfade time in seconds.</returns>
        public double GetMaxCrossfadeTime()
        {
            // The later of the fade end and the switch point; for example, start 1 and duration 2
            // with a switch at 2.5 gives 3.
            if (m_startTime + m_duration > m_switchAt)
            {
                return m_startTime + m_duration;
            }

            return m_switchAt;
        }

        #region Text representation ****************************************
        public override string ToString()
        {
            return "Start " + m_startTime + " Duration " + m_duration + " Switch@ " + m_switchAt;
        }
        #endregion
    }
}
