/*
 * Keeps a held peak without any overload tracking. On each OnSlotValSet, unless PeakHoldVal is
 * flagged as manually updated, the peak rises to SlotVal at once, or falls to it after
 * PeakHoldTicks of Stopwatch time.
 */
using System.Diagnostics;
using PRIRORA.MeterSlotsLib;

namespace MeterSlots
{
    /// <summary>
    /// Class to encapsulate peak hold functionality
    /// </summary>
    internal class PeakHoldRefresher : MeterSlotValues
    {
        private long m_PeakHoldTimestamp;

        /// <inheritdoc />
        public PeakHoldRefresher()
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
        }

        private void UpdatePeakHold()
        {
            if (SlotVal > PeakHoldVal || Stopwatch.GetTimestamp() - m_PeakHoldTimestamp > MeterSlotValues.PeakHoldTicks)
            {
                PeakHoldVal = SlotVal;

                // Restarted on every capture, rises included, so the hold is measured from the
                // latest peak.
                m_PeakHoldTimestamp = Stopwatch.GetTimestamp();
            }
        }
    }
}
