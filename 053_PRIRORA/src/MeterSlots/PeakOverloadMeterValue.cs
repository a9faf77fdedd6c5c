/*
 * Tracks a timed peak hold in the same way as the peak-only meter. It also tracks an overload flag
 * that latches at full scale and clears after OverloadHoldTicks without another overload.
 */
using System.Diagnostics;

namespace MeterSlots
{
    internal class PeakOverloadMeterValue : MeterValue
    {
        private long peakTimestamp;
        private long overloadTimestamp;

        public PeakOverloadMeterValue() :base() { }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            UpdatePeakHold();
            UpdateOverload();
        }

        private void UpdatePeakHold()
        {
            if (this.Value > this.PeakHoldVal ||
                ( Stopwatch.GetTimestamp() - peakTimestamp )  >  PeakHoldTicks)
            {
                this.PeakHoldVal = this.Value;
                peakTimestamp = Stopwatch.GetTimestamp();
            }
        }

        private void UpdateOverload()
        {
            // A reading of 1.0 or more counts as an overload, and every such reading restarts the
            // hold timer. Repeated overloads therefore keep the flag set.
            if (this.Value >= 1.0)
            {
                Overload = true;
                overloadTimestamp = Stopwatch.GetTimestamp();
            }
            else
            {
                // NaN readings also reach this branch, so they can clear the flag once the hold
                // has elapsed.
                if (Overload && ( Stopwatch.GetTimestamp() - overloadTimestamp ) > OverloadHoldTicks)
                {
                    Overload = false;
                }
            }
        }

    }
}
