/*
 * Keeps the same peak hold as PeakHoldSlot, plus an overload flag that latches when SlotVal
 * reaches 1.0 and clears only after the overload hold time passes with no overload sample. Each
 * part is skipped when its ManuallyUpdatedFields flag is set.
 */
using System.Diagnostics;

using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;

namespace MeterSlots
{
    // Specialized for peak hold
    // Peak hold bar gets reset at fixed interval
    class PeakOverloadSlot : MeterSlot
    {
        long peakHoldTimestamp = 0;
        long overloadTimestamp = 0;

        public PeakOverloadSlot()
        {

        }

        protected override void UpdateFields()
        {
            base.UpdateFields();

            if(!ManuallyUpdatedFields.HasFlag(PRIRORA.MeterSlotsLib.ManuallyUpdatedFields.PeakHoldVal))
            {
                UpdatePeakHold();
            }

            if(!ManuallyUpdatedFields.HasFlag(PRIRORA.MeterSlotsLib.ManuallyUpdatedFields.Overload))
            {
                UpdateOverload();
            }
        }

        void UpdatePeakHold()
        {
            if(SlotVal > PeakHoldVal
                || ((Stopwatch.GetTimestamp() - peakHoldTimestamp) > PeakHoldDurationTicks))
            {
                PeakHoldVal = SlotVal;
                peakHoldTimestamp = Stopwatch.GetTimestamp();
            }
        }

        void UpdateOverload()
        {
            // Every sample at or above 1.0 refreshes overloadTimestamp, so the hold counts from
            // the last overload. With a 2 s hold, 1.2 followed by 0.5 for 1 s keeps Overload true,
            // and it clears on the first sample after 2 s.
            if (SlotVal >= 1.0d)
            {
                Overload = true;
                overloadTimestamp = Stopwatch.GetTimestamp();
            }
            else if(Overload
                 && ((Stopwatch.GetTimestamp() - overloadTimestamp) > OverloadHoldDurationTicks))
            {
                Overload = false;
            }
        }
    }
}
