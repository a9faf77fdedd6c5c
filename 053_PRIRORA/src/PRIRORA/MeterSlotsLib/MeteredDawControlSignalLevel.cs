/*
 * Reduces the cached segment-count readings of the MeterInfo entries to one lit-segment count, one
 * peak-segment count and one overload flag for display. Refresh delegates to
 * PopulateSegmentCountAndOverload and copies its three outputs into the read-only properties on
 * every call. A failed or partial pass therefore still replaces the previous values, falling back
 * to zero segments and no overload.
 */
using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Container for a level that can be changed by a number of meter slots for use in DAW Control.
    /// </summary>
    public class MeteredDawControlSignalLevel
    {
        /// <summary>
        /// Zero segments is also the floor of the running maxima, so negative counts never reach
        /// the properties.
        /// </summary>
        private const int c_kSegmentsNone = 0;
        private const bool c_kOverloadFalse = false;

        private int m_SignalSegments;
        private int m_PeakSegments;
        private bool m_Overload;
        private MeterFormatConverter.SingleMeterBarInfo m_MeterInfo;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MeteredDawControlSignalLevel()
        {
            SignalSegment = c_kSegmentsNone;
            PeakSegment = c_kSegmentsNone;
            IsOverloaded = c_kOverloadFalse;
        }

        /// <summary>
        /// Will Signal segment value.
        /// </summary>
        public int SignalSegment
        {
            get { return m_SignalSegments; }
            private set { m_SignalSegments = value; }
        }

        /// <summary>
        /// Will Peak segment value.
        /// </summary>
        public int PeakSegment
        {
            get { return m_PeakSegments; }
            private set { m_PeakSegments = value; }
        }

        /// <summary>
        /// Will Overload value.
        /// </summary>
        public bool IsOverloaded
        {
            get { return m_Overload; }
            private set { m_Overload = value; }
        }

        /// <inheritdoc />
        public MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get { return m_MeterInfo; }
            set { m_MeterInfo = value; }
        }

        /// <inheritdoc />
        public void Refresh()
        {
            int windowSegments;
            int peakSegments;
            bool isOverload;

            PopulateSegmentCountAndOverload(out windowSegments, out peakSegments, out isOverload);

            SignalSegment = windowSegments;
            PeakSegment = peakSegments;
            IsOverloaded = isOverload;
        }

        /// <summary>
        /// Returns false if MeterInfo is null, or if any entry has a format other than
        /// NumberOfLitSegments, no cached contents, a NaN level or an out-of-range count. Such
        /// entries are skipped while the others still contribute.
        /// </summary>
        private bool PopulateSegmentCountAndOverload(out int windowSegments, out int peakSegments, out bool isOverload)
        {
            int windowResult = c_kSegmentsNone;
            int peakResult = c_kSegmentsNone;
            bool foundOverloadValue = c_kOverloadFalse;
            bool success = true;
            // Read once so the null check and the loop use the same object.
            var meterInfo = MeterInfo;

            if (null == meterInfo)
            {
                success = false;
            }
            else
            {
                foreach (var meterEntry in meterInfo.MeterEntries)
                {
                    if (MeterSlots.GetSignalFormat(meterEntry) != SignalFormat.NumberOfLitSegments)
                    {
                        PriroraAssert.Assert(false, "MeteredDawControlSignalLevel.ProcessMeterSlots given unsupported meter signal format " + MeterSlots.GetSignalFormat(meterEntry));
                        success = false;
                        continue;
                    }

                    MeterValuesCache.MeterSlotContents? meterSlotContents = MeterSlots.GetRawPeakOverloadValue(meterEntry);
                    // Without a value the entry is skipped and the pass reports failure.
                    if (meterSlotContents.HasValue)
                    {
                        var meterValue = meterSlotContents.Value.Level;
                        var meterPeak = meterSlotContents.Value.Peak;
                        var meterOverload = meterSlotContents.Value.IsOverload;

                        // A NaN level drops the whole entry, its overload bit included.
                        if (!double.IsNaN(meterValue))
                        {
                            try
                            {
                                // Convert.ToInt32 rounds half to even (2.5 gives 2, 3.5 gives 4)
                                // and throws OverflowException outside the int range or for NaN. A
                                // NaN peak with a valid level therefore fails here after
                                // windowResult has already taken the level.
                                windowResult = Math.Max(windowResult, Convert.ToInt32(meterValue));
                                peakResult = Math.Max(peakResult, Convert.ToInt32(meterPeak));
                            }
                            catch (OverflowException)
                            {
                                success = false;
                                PriroraAssert.Assert(false, "MeteredDawControlSignalLevel.ProcessMeterSlots: OverflowException processing " + meterSlotContents.Value);
                            }

                            // Overload is still merged when the conversion threw.
                            foundOverloadValue |= meterOverload;
                        }
                        else
                        {
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                    }
                } // foreach
            } // else

            // Every out parameter is assigned on all paths, including failures.
            windowSegments = windowResult;
            peakSegments = peakResult;
            isOverload = foundOverloadValue;

            return success;
        }
    }
}
