using System;
using System.Diagnostics;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Container for a level that can be changed by a number of meter slots
    /// </summary>
    public class MeteredSignalLevel
    {
        private readonly double m_InitValueDecibels;
        private MeterDisplayType m_MeterDisplayType;
        private double m_MinMeterReadingCache;
        private double m_MaxMeterReadingCache;
        private double m_SignalLevelDecibels;
        private double m_PeakLevelDecibels;
        private bool m_IsOverloaded;
        private long m_LastRefreshTimestamp;
        private MeterFormatConverter.SingleMeterBarInfo m_MeterInfo;
        private double? m_AttackDeltaDb;
        private double? m_ReleaseDeltaDb;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="initValueDecibels">Initial value in decibels.</param>
        public MeteredSignalLevel(double initValueDecibels)
        {
            m_InitValueDecibels = initValueDecibels;
            SignalLevelDecibels = m_InitValueDecibels;
            PeakLevelDecibels = m_InitValueDecibels;
        }

        /// <summary>
        /// Decibel level bound to this instance (only update when calling <see cref="Refresh"/>.
        /// </summary>
        public double SignalLevelDecibels
        {
            get { return m_SignalLevelDecibels; }
            private set { m_SignalLevelDecibels = value; }
        }

        /// <summary>
        /// Peak Decibel level from meter slots.
        /// </summary>
        public double PeakLevelDecibels
        {
            get { return m_PeakLevelDecibels; }
            private set { m_PeakLevelDecibels = value; }
        }

        /// <inheritdoc />
        public MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get { return m_MeterInfo; }
            set { m_MeterInfo = value; }
        }

        /// <summary>
        /// Proportion of the meter that should be filled for the signal level.
        /// </summary>
        public double SignalMeterFillProportion
        {
            get { return MeterTableScale.GetMeterFill(SignalLevelDecibels, m_MeterDisplayType); }
        }

        /// <summary>
        /// Proportion of the meter that should be filled for the peak lever.
        /// </summary>
        public double PeakMeterFillProportion
        {
            get { return MeterTableScale.GetMeterFill(PeakLevelDecibels, m_MeterDisplayType); }
        }

        /// <summary>
        /// Whether an overload is sensed in the meter.
        /// </summary>
        public bool IsOverloaded
        {
            get { return m_IsOverloaded; }
            private set { m_IsOverloaded = value; }
        }

        /// <summary>
        /// Attack and release deltas (db/s) to be used in refresh. If null, meter rates specified in meter value slot will be used.
        /// </summary>
        public double? AttackDeltaDb
        {
            get { return m_AttackDeltaDb; }
            set { m_AttackDeltaDb = value; }
        }

        /// <inheritdoc />
        public double? ReleaseDeltaDb
        {
            get { return m_ReleaseDeltaDb; }
            set { m_ReleaseDeltaDb = value; }
        }

        /// <summary>
        /// Select the type of meter (scaling range is derived from this value via MeterTableScale).
        /// </summary>
        /// <param name="type">Meter display type.</param>
        public void SetMeterDisplayType(MeterDisplayType type)
        {
            m_MeterDisplayType = type;
            // The dB limits of the scale are cached as linear amplitudes for clamping. For
            // example, a scale of -60 dB gives 10^-3 = 0.001.
            m_MinMeterReadingCache = Math.Pow(10.0, 0.05*MeterTableScale.MinScaleVal(m_MeterDisplayType));
            m_MaxMeterReadingCache = Math.Pow(10.0, 0.05*MeterTableScale.MaxScaleVal(m_MeterDisplayType));
        }

        /// <inheritdoc />
        public void Refresh()
        {
            // Overload is cleared on every call, so it reflects only this refresh; an early return
            // leaves it false.
            IsOverloaded = false;
            double meterReadingMax = m_InitValueDecibels;
            double peakReadingMax = m_InitValueDecibels;

            // The early return leaves the level and peak unchanged and does not move the refresh
            // timestamp.
            if (!TryGetMetersDecibelValue(ref meterReadingMax, ref peakReadingMax)
                || Double.IsNaN(meterReadingMax)
                || Double.IsNaN(peakReadingMax))
            {
                return;
            }

            var now = Stopwatch.GetTimestamp();
            // On the first refresh the timestamp is still 0, so deltaT is the whole time since the
            // Stopwatch epoch and the level can jump straight to the reading.
            var deltaT = (double)(now - m_LastRefreshTimestamp) / Stopwatch.Frequency;
            m_LastRefreshTimestamp = now;

            var meterVal = meterReadingMax;
            var windowVal = SignalLevelDecibels;

            var attack = meterVal >= windowVal;
            var deltaDbPerSecond = MeterTableScale.GetScaledDeltaDb(attack, SignalLevelDecibels, m_MeterDisplayType, AttackDeltaDb, ReleaseDeltaDb);

            // New values are calculated as a delta according to the time elapsed since the last refresh
            var deltaDb = deltaDbPerSecond*deltaT;
            // The step is limited to the remaining distance, so the level cannot overshoot the
            // reading. For example, at 100 dB/s, 0.05 s and 3 dB to go, the step is 3 dB rather
            // than 5 dB.
            deltaDb = attack ? Math.Min(deltaDb, meterVal - SignalLevelDecibels) : Math.Max(deltaDb, meterVal - SignalLevelDecibels);

            SignalLevelDecibels += deltaDb;
            // The peak is never shown below the smoothed signal level.
            PeakLevelDecibels = Math.Max(peakReadingMax, SignalLevelDecibels);
        }

        /// <inheritdoc />
        public void Reset()
        {
            // Only the signal level is reset; the peak and overload keep their values until the
            // next Refresh.
            SignalLevelDecibels = m_InitValueDecibels;
        }

        private bool TryGetMetersDecibelValue(ref double meterReadingMax, ref double peakReadingMax)
        {
            MeterFormatConverter.SingleMeterBarInfo info = MeterInfo;
            if (null == info)
            {
                return false;
            }

            foreach (MeterEntry meterEntry in info.MeterEntries)
            {
                // Index 0 holds the level and index 1 holds the peak.
                double[] values = MeterSlots.GetRawAndPeakMeterValue(meterEntry);
                double singleMeterDecibelValue, peakDecibelValue;
                switch (MeterSlots.GetSignalFormat(meterEntry))
                {
                    case SignalFormat.Linear:
                        singleMeterDecibelValue = LinearToDb(values[0]);
                        // The peak is left unclamped, so it can go beyond the top of the display
                        // scale, while the level is clamped.
                        peakDecibelValue = LinearToDbUnclamped(values[1]);
                        break;
                    case SignalFormat.Logarithmic:
                        singleMeterDecibelValue = values[0];
                        peakDecibelValue = values[1];
                        break;
                    default:
                        // Any format other than Linear or Logarithmic throws from Refresh.
                        throw new NotSupportedException("Unsupported meter signal format");
                }
                meterReadingMax = Math.Max(meterReadingMax, singleMeterDecibelValue);

                peakReadingMax = Math.Max(peakReadingMax, peakDecibelValue);

                // Once one entry reports overload, later entries are not queried.
                if (!IsOverloaded)
                {
                    IsOverloaded = MeterSlots.GetMeterOverload(meterEntry);
                }
            }

            return true;
        }

        private double LinearToDb(double val)
        {
            // NaN and non-positive readings map to the initial value, since log10 of them is
            // undefined.
            double reading = val;
            if (!IsValidReading(reading))
            {
                return m_InitValueDecibels;
            }
            // Clamp to limit range.
            reading = RangeLimitHelper.RangeLimit(reading, m_MinMeterReadingCache, m_MaxMeterReadingCache);

            return 20.0*Math.Log10(reading);
        }

        private double LinearToDbUnclamped(double val)
        {
            double reading = val;
            if (!IsValidReading(reading))
            {
                return m_InitValueDecibels;
            }

            return 20.0 * Math.Log10(reading);
        }

        private static bool IsValidReading(double reading)
        {
            return !double.IsNaN(reading) && reading > 0.0;
        }
    }
}
