using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Container for a threshold that can be moved by a number of meter slots
    /// </summary>
    public class MeteredThresholdLevel
    {
        private const double c_kDef = 0.0;
        private MeterFormatConverter.SingleMeterBarInfo m_MeterInfo;
        private double m_Threshold;
        private double m_ThresholdDb;
        private double m_Level;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="thresholdDb">Initial threshold as a decibel value.</param>
        public MeteredThresholdLevel(double thresholdDb)
        {
            m_ThresholdDb = thresholdDb;
            m_Threshold = Db2Pow(thresholdDb);
        }

        /// <inheritdoc />
        public MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get { return m_MeterInfo; }
            set { m_MeterInfo = value; }
        }

        /// <summary>
        /// Threshold value in decibels.
        /// </summary>
        public double ThresholdDb
        {
            get { return m_ThresholdDb; }
            set
            {
                // The threshold is recalculated only when the dB value actually changes.
                if (!m_ThresholdDb.Equals(value))
                {
                    m_ThresholdDb = value;
                    m_Threshold = Db2Pow(m_ThresholdDb);
                }
            }
        }

        /// <summary>
        /// Whether the level is over the threshold.
        /// </summary>
        public bool LevelIsOverThreshold { get { return m_Level > m_Threshold; } }

        /// <summary>
        /// Whether the level is at or over the threshold.
        /// </summary>
        public bool LevelIsAtOrOverThreshold {get { return m_Level >= m_Threshold; } }

        /// <summary>
        /// Whether the level is under the threshold.
        /// </summary>
        public bool LevelIsUnderThreshold { get { return m_Level < m_Threshold; } }

        /// <summary>
        /// Whether the level is at or under the threshold.
        /// </summary>
        public bool LevelIsAtOrUnderThreshold { get { return m_Level <= m_Threshold; } }

        /// <inheritdoc />
        public void Refresh()
        {
            // Starting from 0 means that negative linear readings never win, and with no entries
            // the level is 0.
            double windowLevel = 0.0;

            if (null != MeterInfo)
            {
                foreach (var meterEntry in MeterInfo.MeterEntries)
                {
                    var meterLevel = MeterSlots.GetRawMeterValue(meterEntry);

                    if (double.IsNaN(meterLevel))
                    {
                        continue;
                    }

                    var meterType = MeterSlots.GetSignalFormat(meterEntry);
                    switch (meterType)
                    {
                        case SignalFormat.Linear:
                            break;
                        case SignalFormat.Logarithmic:
                            // dB readings are converted to linear amplitude so they compare on the
                            // same scale as the threshold. For example, -6 dB gives about 0.501.
                            meterLevel = Db2Pow(meterLevel);
                            break;
                        default:
                            // Any format other than Linear or Logarithmic throws from Refresh.
                            throw new NotSupportedException("Unsupported meter signal format");
                    }

                    windowLevel = Math.Max(windowLevel, meterLevel);
                }
            }

            m_Level = windowLevel;
        }

        /// <inheritdoc />
        public void Reset()
        {
            m_Level = c_kDef;
        }

        private double Db2Pow(double db)
        {
            // Converts amplitude dB to linear. For example, 20 dB gives 10 and 0 dB gives 1.
            return Math.Pow(10.0, 0.05 * db);
        }
    }
}
