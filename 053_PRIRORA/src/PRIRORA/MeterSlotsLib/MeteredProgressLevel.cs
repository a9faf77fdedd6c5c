using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Container for a percentage level that can be moved by a number of meter slots
    /// </summary>
    public class MeteredProgressLevel
    {
        private readonly double m_InitValue;
        private double m_Value;
        private MeterDisplayType m_DisplayType;
        private MeterFormatConverter.SingleMeterBarInfo m_MeterInfo;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="initProgressValue">Value to be assumed before meter refresh.</param>
        public MeteredProgressLevel(double initProgressValue)
        {
            m_InitValue = initProgressValue;
            Reset();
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
        /// Percentage value bound to this instance.
        /// </summary>
        public double Progress
        {
            get { return m_Value; }
        }

        /// <summary>
        /// Update the <see cref="Progress"/> with the values supplied in <see cref="MeterInfo"/>.
        /// </summary>
        public void Refresh()
        {
            // The initial value acts as a floor, so progress never reports below it.
            double procGrey = m_InitValue;

            if (null != MeterInfo)
            {
                foreach (var meterEntry in MeterInfo.MeterEntries)
                {
                    var meterValue = MeterSlots.GetRawMeterValue(meterEntry);
                    // NaN and non-positive readings count as the initial value and cannot move the
                    // maximum.
                    var meterValPct = (double.IsNaN(meterValue) || meterValue <= 0.0) ? m_InitValue : meterValue;
                    procGrey = Math.Max(procGrey, meterValPct);
                }
            }

            m_Value = procGrey;
        }

        /// <inheritdoc />
        public void Reset()
        {
            m_Value = m_InitValue;
        }
    }
}
