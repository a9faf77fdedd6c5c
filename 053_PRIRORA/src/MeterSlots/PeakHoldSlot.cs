/*
 * Tracks the highest SlotVal seen and lets it drop to the current reading once it has been held
 * longer than the peak-hold time, unless PeakHoldVal is flagged as manually updated.
 */
using PRIRORA.MeterSlotsLib;

using System.Diagnostics;

namespace MeterSlots
{
    class PeakHoldSlot : MeterSlot
    {
        long peakHoldTimestamp = 0;

        public PeakHoldSlot()
        {

        }

        protected override void UpdateFields()
        {
            base.UpdateFields();

            if (!ManuallyUpdatedFields.HasFlag(PRIRORA.MeterSlotsLib.ManuallyUpdatedFields.PeakHoldVal))
            {
                UpdatePeakHold();
            }
        }

        void UpdatePeakHold()
        {
            if (SlotVal > PeakHoldVal
                || ((Stopwatch.GetTimestamp() - peakHoldTimestamp) > PeakHoldDurationTicks))
            {
                PeakHoldVal = SlotVal;
                // The timestamp is set on every replacement, so each new peak or expiry restarts
                // the hold window.
                peakHoldTimestamp = Stopwatch.GetTimestamp();
            }
        }
    }
}
