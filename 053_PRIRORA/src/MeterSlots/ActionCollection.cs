/*
 * Holds a peak level: each level write reaches ResolveRegistry, which refreshes PeakHoldVal unless
 * its manual-update flag is set.
 */
using PRIRORA.MeterSlotsLib;

namespace MeterSlots
{
    internal class ActionCollection : WindowInvoker
    {
        private long _lastUnGestureTimeStamp = 0;

        public ActionCollection()
        {
        }

        protected override void ResolveRegistry()
        {
            base.ResolveRegistry();

            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.PeakHoldVal))
            {
                UnregisterPane();
            }
        }

        private void UnregisterPane()
        {
            // Timestamps are Stopwatch ticks, matching CopyLine; a NaN level never compares
            // greater, so only an expired hold replaces the peak with NaN.
            if (EnableDisk > PeakHoldVal || (System.Diagnostics.Stopwatch.GetTimestamp() - _lastUnGestureTimeStamp) > CopyLine)
            {
                PeakHoldVal = EnableDisk;
                _lastUnGestureTimeStamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
        }
    }
}
