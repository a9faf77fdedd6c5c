using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Container for a level that can be moved by a number of meter slots
    /// </summary>
    public class MeteredCompressorLevel
    {
        private readonly double m_InitValDecibels;
        private double m_DecibelLevel;
        private MeterDisplayType m_DisplayType;
        private MeterFormatConverter.SingleMeterBarInfo m_MeterInfo;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="initValueDecibels">Decibel domain value to be assumed before meter refresh.</param>
        /// <param name="displayType">Type of display, effects the scaling used when returning <see cref="MeterFillProportion"/>.</param>
        public MeteredCompressorLevel(double initValueDecibels, MeterDisplayType displayType)
        {
            m_InitValDecibels = initValueDecibels;
            DisplayType = displayType;
            Reset();
        }

        /// <summary>
        /// Decibel level bound to this instance (only update when calling <see cref="Refresh"/>).
        /// </summary>
        public double DecibelLevel
        {
            get { return m_DecibelLevel; }
            private set { m_DecibelLevel = value; }
        }

        /// <summary>
        /// Mter scaling that's applied to <see cref="MeterFillProportion"/>.
        /// </summary>
        public MeterDisplayType DisplayType
        {
            get { return m_DisplayType; }
            set { m_DisplayType = value; }
        }

        /// <inheritdoc />
        public MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get { return m_MeterInfo; }
            set { m_MeterInfo = value; }
        }

        /// <summary>
        /// Proportion of the meter that should be filled.
        /// </summary>
        public double MeterFillProportion
        {
            // This value is only as fresh as the last Refresh call.
            get { return MeterTableScale.GetMeterFill(DecibelLevel, DisplayType); }
        }

        /// <summary>
        /// Update the <see cref="DecibelLevel"/> with the values in meters supplied in <see cref="MeterInfo"/>.
        /// </summary>
        public void Refresh()
        {
            // The initial dB value acts as a ceiling, so the result is the lowest reading and is
            // never above it.
            double windowDb = m_InitValDecibels;

            if (null != MeterInfo)
            {
                foreach (var meterEntry in MeterInfo.MeterEntries)
                {
                    var meterVal = MeterSlots.GetRawMeterValue(meterEntry);
                    // NaN and non-positive readings are mapped to the initial value, which avoids
                    // log10 of zero or of a negative number; such a reading cannot lower the
                    // result.
                    var meterDb = (double.IsNaN(meterVal) || meterVal <= 0.0) ? m_InitValDecibels : 20.0 * Math.Log10(meterVal);
                    windowDb = Math.Min(windowDb, meterDb);
                }
            }

            DecibelLevel = windowDb;
        }

        /// <inheritdoc />
        public void Reset()
        {
            DecibelLevel = m_InitValDecibels;
        }
    }
}
