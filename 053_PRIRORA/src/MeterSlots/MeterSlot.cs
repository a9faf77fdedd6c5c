/*
 * Holds one meter reading: a current slot value, a peak-hold value and an overload flag, which
 * start as NaN, NaN and false. A write to SlotVal is dropped while the SlotVal flag is set in
 * ManuallyUpdatedFields, but OnSlotValSet still runs after every write so derived classes can
 * react. The static tick properties turn the shared MeterSettings hold durations, given in
 * seconds, into Stopwatch tick counts.
 */
using System.Diagnostics;

namespace MeterSlots
{
    internal class MeterSlot
    {
        public PRIRORA.MeterSlotsLib.ManuallyUpdatedFields ManuallyUpdatedFields { get; set; }

        public const double NoValue = double.NaN;

        private double slotVal = double.NaN;

        public double SlotVal
        {
            get { return slotVal; }
            internal set
            {
                // A manual flag freezes the stored value, but the hook below still fires, so
                // subclasses see every attempted write even when it is discarded.
                if (!ManuallyUpdatedFields.HasFlag(PRIRORA.MeterSlotsLib.ManuallyUpdatedFields.SlotVal))
                {
                    slotVal = value;
                }
                OnSlotValSet();
            }
        }

        public double PeakHoldVal { get; internal set; } = double.NaN;

        protected static bool PeakHoldIsInfinite => PRIRORA.UtilsLib.Singleton<PRIRORA.MeterSlotsLib.MeterSettings>.Instance.PeakHoldDuration ==
                                                    PRIRORA.MeterSlotsLib.MeterSettings.PeakHoldInfinity;

        /// <summary>
        /// Seconds times Stopwatch.Frequency gives ticks, e.g. 1 s at a frequency of 10,000,000 per
        /// second is 10,000,000 ticks; the infinite setting stands in int.MaxValue seconds.
        /// </summary>
        protected static double PeakHoldTicks =>
            Stopwatch.Frequency * (PeakHoldIsInfinite
                ? int.MaxValue
                : PRIRORA.UtilsLib.Singleton<PRIRORA.MeterSlotsLib.MeterSettings>.Instance.PeakHoldDuration);

        protected static bool OverloadHoldIsInfinite =>
            PRIRORA.UtilsLib.Singleton<PRIRORA.MeterSlotsLib.MeterSettings>.Instance.OverloadHoldDuration ==
            PRIRORA.MeterSlotsLib.MeterSettings.OverLoadInfinity;

        protected static double OverloadHoldTicks =>
            Stopwatch.Frequency * (OverloadHoldIsInfinite
                ? int.MaxValue
                : PRIRORA.UtilsLib.Singleton<PRIRORA.MeterSlotsLib.MeterSettings>.Instance.OverloadHoldDuration);

        public bool Overload { get; internal set; } = false;

        public void Clear()
        {
            // This goes through the setter, so a manually held SlotVal survives Clear while the
            // peak and overload values still reset.
            SlotVal = double.NaN;
            PeakHoldVal = double.NaN;
            Overload = false;
        }

        protected virtual void OnSlotValSet()
        {
        }
    }
}
