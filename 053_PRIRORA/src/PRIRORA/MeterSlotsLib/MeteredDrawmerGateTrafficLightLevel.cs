/*
 * Drives three traffic-light LEDs with graded brightness from a decibel level. Refresh takes the
 * largest raw reading among the MeterInfo entries and substitutes an off marker of 9.0 when there
 * is none. It converts that value to dB, or uses the initial dB value when the value equals the
 * marker. Each intensity property then maps the level onto a linear 0 to 1 ramp between two of the
 * static thresholds.
 */
using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Traffic Light meter gate level for Drawmer.
    /// </summary>
    public class MeteredDrawmerGateTrafficLightLevel : IMeteredGateTrafficLightLevel
    {
        private const double c_kOffDspThreshDb = -80.0;
        private static readonly double s_kOffDspThreshMag = Math.Abs(c_kOffDspThreshDb);
        /// <summary>
        /// With the -80 dB base the thresholds are: closed fully on -62.4, closed zero -57.6,
        /// transition zero -65.6, transition full 0, open start -23.2, open full -6.4 dB.
        /// </summary>
        private static readonly double s_kFullyOn = c_kOffDspThreshDb + s_kOffDspThreshMag * 0.22;
        private static readonly double s_kZeroRedIntensity = c_kOffDspThreshDb + s_kOffDspThreshMag * 0.28;
        private static readonly double s_kOffThresh = c_kOffDspThreshDb + s_kOffDspThreshMag * 1.0;
        private static readonly double s_kTransitionZeroRedIntensity = c_kOffDspThreshDb + s_kOffDspThreshMag * 0.18;
        private static readonly double s_kTransitionFullyOn = c_kOffDspThreshDb + s_kOffDspThreshMag * 0.92;
        private static readonly double s_kOnTransitionThresh = c_kOffDspThreshDb + s_kOffDspThreshMag * 0.71;
        private double m_Level;
        private double m_Value;
        private bool m_ZeroAsOff;
        private MeterFormatConverter.SingleMeterBarInfo m_MeterInfo;

        private const double c_kOffDspVal = 9.0;
        private const double c_kZero = 0.0;
        private readonly double m_InitValDb;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MeteredDrawmerGateTrafficLightLevel()
            : this(c_kOffDspThreshDb)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="initValueDecibels">Initial value.</param>
        public MeteredDrawmerGateTrafficLightLevel(double initValueDecibels)
        {
            m_InitValDb = initValueDecibels;
            Reset();
        }

        /// <inheritdoc />
        public MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get { return m_MeterInfo; }
            set { m_MeterInfo = value; }
        }

        /// <summary>
        /// Value that controls the brightness of the closed LED.
        /// </summary>
        public double ClosedLedIntensity
        {
            get
            {
                // Equals 1 at or below -62.4 dB and 0 from -57.6 dB; -60 dB gives 1 - 2.4/4.8 =
                // 0.5.
                return 1.0 - Math.Min((Math.Max(s_kFullyOn, m_Level) - s_kFullyOn) / (s_kZeroRedIntensity - s_kFullyOn), 1.0);
            }
        }

        /// <inheritdoc/>
        public double TransitionLedIntensity
        {
            get
            {
                // Rises from 0 at -65.6 dB to 1 at 0 dB; -32.8 dB gives 0.5.
                return Math.Min((Math.Max(s_kTransitionZeroRedIntensity, m_Level) - s_kTransitionZeroRedIntensity) / (s_kOffThresh - s_kTransitionZeroRedIntensity), 1.0);
            }
        }

        /// <inheritdoc />
        public double OpenLedIntensity
        {
            // Rises from 0 at -23.2 dB to 1 at -6.4 dB; -14.8 dB gives 0.5.
            get { return Math.Min((Math.Max(s_kOnTransitionThresh, m_Level) - s_kOnTransitionThresh) / (s_kTransitionFullyOn - s_kOnTransitionThresh), 1.0); }
        }

        /// <inheritdoc />
        public bool MeterOffViaDsp
        {
            // Any reading of exactly 9.0, whether from a slot or substituted, counts as off.
            get { return m_Value == c_kOffDspVal; }
        }

        /// <inheritdoc />
        public void Refresh()
        {
            var maxMeterValue = double.NaN;

            if (null != MeterInfo)
            {
                foreach (var meterEntry in MeterInfo.MeterEntries)
                {
                    var val = MeterSlots.GetRawMeterValue(meterEntry);

                    // NaN compares below every number, so NaN readings are ignored and the first
                    // real reading is taken.
                    if (maxMeterValue.CompareTo(val) < 0)
                    {
                        maxMeterValue = val;
                    }
                }
            }

            if (Double.IsNaN(maxMeterValue))
            {
                // When m_ZeroAsOff is set, zero is used instead; Log10(0) then gives negative
                // infinity, leaving only the closed LED lit.
                maxMeterValue = m_ZeroAsOff
                ? c_kZero
                : c_kOffDspVal;
            }

            m_Value = maxMeterValue;

            // Calculate the value in dB
            if (m_Value == c_kOffDspVal)
            {
                m_Level = m_InitValDb;
            }
            else
            {
                m_Level = 20.0 * Math.Log10(m_Value);
            }
        }

        /// <inheritdoc />
        public void Reset()
        {
            // Starts in the off state, with the marker value and the initial dB level.
            m_Level = m_InitValDb;
            m_Value = c_kOffDspVal;
        }
    }
}
