/*
 * Stores one meter reading, and every write to SlotVal runs the virtual UpdateFields hook, which
 * subclasses override to keep PeakHoldVal and Overload current. Flags in ManuallyUpdatedFields
 * mark values that are set from outside, and the automatic updates skip them. Hold durations are
 * read in seconds from the shared MeterSettings singleton and converted to Stopwatch ticks on each
 * access.
 */
using System.Diagnostics;

using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;

namespace MeterSlots
{
    class MeterSlot
    {
        ManuallyUpdatedFields manuallyUpdatedFields = 0;
        public ManuallyUpdatedFields ManuallyUpdatedFields
        {
            get
            {
                return manuallyUpdatedFields;
            }
            set
            {
                manuallyUpdatedFields = value;
            }
        }

        public const double NoValue = double.NaN;
        double slotVal = NoValue;

        /// <summary>
        /// A setting of exactly 11.0 counts as infinite, and PeakHoldDurationTicks then uses
        /// int.MaxValue seconds instead.
        /// </summary>
        protected static bool IsPeakHoldInfinite { get { return Singleton<MeterSettings>.Instance.PeakHoldDuration == 11.0d; } }
        protected static double PeakHoldDurationTicks
        {
            get
            {
                // Seconds times Stopwatch.Frequency gives ticks: 2.0 s at 10,000,000 ticks per
                // second is 20,000,000 ticks.
                return Stopwatch.Frequency * (IsPeakHoldInfinite ? int.MaxValue : Singleton<MeterSettings>.Instance.PeakHoldDuration);
            }
        }

        protected static bool IsOverloadHoldInfinite { get { return Singleton<MeterSettings>.Instance.OverloadHoldDuration == 61.0d; } }
        protected static double OverloadHoldDurationTicks
        {
            get
            {
                return Stopwatch.Frequency * (IsOverloadHoldInfinite ? int.MaxValue : Singleton<MeterSettings>.Instance.OverloadHoldDuration);
            }
        }

        public double SlotVal
        {
            get { return slotVal; }
            // UpdateFields runs even when the SlotVal flag blocks the store, so the derived
            // fields, such as hold expiry, still refresh.
            internal set
            {
                if (!ManuallyUpdatedFields.HasFlag(PRIRORA.MeterSlotsLib.ManuallyUpdatedFields.SlotVal))
                    slotVal = value;

                UpdateFields();
            }
        }

        double peakHoldVal = 0.0d;
        public double PeakHoldVal
        {
            get { return peakHoldVal; }
            internal set { peakHoldVal = value; }
        }

        bool overload = false;
        public bool Overload
        {
            get { return overload; }
            internal set { overload = value; }
        }

        protected virtual void UpdateFields()
        {
        }

        /// <summary>
        /// Reset goes through the setter, so NaN reaches UpdateFields; NaN compared with &gt; is
        /// always false, so it never raises a peak.
        /// </summary>
        public void Reset()
        {
            SlotVal = NoValue;
        }
    }
}
