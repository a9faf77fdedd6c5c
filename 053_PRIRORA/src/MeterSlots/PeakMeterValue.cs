/*
 * Raises the held peak as soon as a higher reading arrives. Otherwise it drops the peak to the
 * current reading once it has been held longer than PeakHoldTicks.
 */
using System.Diagnostics;

namespace MeterSlots
{
    internal class PeakMeterValue : MeterValue
    {
        private long peakTimestamp;

        public PeakMeterValue() : base() { }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            UpdatePeakHold();
        }

        private void UpdatePeakHold()
        {
            // Comparisons with NaN are false, so a NaN reading replaces the peak only after the
            // hold has expired.
            if (this.Value > this.PeakHoldVal || ( Stopwatch.GetTimestamp() - peakTimestamp ) > PeakHoldTicks)
            {
                this.PeakHoldVal = this.Value;
                peakTimestamp = Stopwatch.GetTimestamp();
            }
        }
    }
}
