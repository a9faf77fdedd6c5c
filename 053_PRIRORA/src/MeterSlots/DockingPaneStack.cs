/*
 * Holds a peak level and a latched overload flag; each level write reaches ResolveRegistry, which
 * updates either one unless its manual-update flag is set.
 */
using PRIRORA.MeterSlotsLib;

namespace MeterSlots
{
    internal class DockingPaneStack : WindowInvoker
    {
        private long _lastUnGestureTimeStamp = 0;
        private long _lastClipTriggerTimeStamp = 0;

        public DockingPaneStack()
        {
        }

        protected override void ResolveRegistry()
        {
            base.ResolveRegistry();

            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.PeakHoldVal))
            {
                UnregisterPane();
            }

            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.Overload))
            {
                CloneProject();
            }
        }

        private void UnregisterPane()
        {
            if (EnableDisk > PeakHoldVal || (System.Diagnostics.Stopwatch.GetTimestamp() - _lastUnGestureTimeStamp) > CopyLine)
            {
                PeakHoldVal = EnableDisk;
                _lastUnGestureTimeStamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
        }

        private void CloneProject()
        {
            // A level of 1 or more sets Overload and restarts its hold timer, so a sustained
            // overload keeps the flag on.
            if (EnableDisk >= 1)
            {
                Overload = true;
                _lastClipTriggerTimeStamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            else if (Overload == true && ((System.Diagnostics.Stopwatch.GetTimestamp() - _lastClipTriggerTimeStamp) > ProcessStore))
            {
                // Cleared only once ProcessStore ticks pass with no level at or above 1; NaN
                // levels also count as below 1.
                Overload = false;
            }
        }
    }
}
