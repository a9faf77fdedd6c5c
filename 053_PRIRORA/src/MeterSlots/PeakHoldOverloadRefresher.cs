/*
 * Extends the slot-value base so that each OnSlotValSet call also refreshes the held peak and the
 * overload flag from SlotVal. Any field flagged in ManuallyUpdatedFields is skipped. The peak
 * follows a rise at once and otherwise falls to the current value only after PeakHoldTicks of
 * Stopwatch time. Overload is raised at 1.0 or above and cleared only after OverloadHoldTicks
 * without such a reading.
 */
using System.Diagnostics;
using PRIRORA.MeterSlotsLib;

namespace MeterSlots
{
    /// <summary>
    /// Class to encapsulate peak hold and overload functionality
    /// </summary>
    internal class PeakHoldOverloadRefresher : MeterSlotValues
    {
        private long m_PeakHoldTimestamp;
        private long m_OverloadTimestamp;

        /// <inheritdoc />
        public PeakHoldOverloadRefresher()
        {
        }

        /// <inheritdoc />
        protected override void OnSlotValSet()
        {
            base.OnSlotValSet();

            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.PeakHoldVal))
            {
                UpdatePeakHold();
            }

            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.Overload))
            {
                UpdateOverload();
            }
        }

        private void UpdatePeakHold()
        {
            // Example: with 0.8 held, a new 0.5 within the hold time keeps 0.8; once the hold
            // expires the peak falls to 0.5 and its timer restarts.
            if (SlotVal > PeakHoldVal || Stopwatch.GetTimestamp() - m_PeakHoldTimestamp > MeterSlotValues.PeakHoldTicks)
            {
                PeakHoldVal = SlotVal;

                m_PeakHoldTimestamp = Stopwatch.GetTimestamp();
            }
        }

        private void UpdateOverload()
        {
            if (SlotVal >= 1.0)
            {
                Overload = true;

                // Each full-scale reading renews this time, so the flag persists until
                // OverloadHoldTicks pass after the last one.
                m_OverloadTimestamp = Stopwatch.GetTimestamp();
            }
            else if (Overload && Stopwatch.GetTimestamp() - m_OverloadTimestamp > MeterSlotValues.OverloadHoldTicks)
            {
                Overload = false;
            }
        }
    }
}
