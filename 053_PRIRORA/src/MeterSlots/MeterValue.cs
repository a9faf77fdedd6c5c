/*
 * Holds one meter reading together with a peak-hold value and an overload flag derived from it.
 * Setting Value calls the virtual OnValueChanged hook, and subclasses override it to update
 * PeakHoldVal and Overload. Hold lengths are read from the shared MeterSettings singleton on every
 * check.
 */
using System;
using System.Diagnostics;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;

namespace MeterSlots
{
    internal class MeterValue
    {
        public const double NoValue = Double.NaN;
        private double peakHoldVal;
        private bool overload;
        private double value = Double.NaN;
        public MeterValue()
        {
        }

        /// <summary>
        /// A PeakHoldDuration setting of exactly 11 is treated as an indefinite peak hold.
        /// </summary>
        protected static bool PeakHoldInfinite
        {
            get { return Singleton<MeterSettings>.Instance.PeakHoldDuration == 11; }
        }
        /// <summary>
        /// Multiplying by Stopwatch.Frequency, which is ticks per second, gives a length that can
        /// be compared with Stopwatch timestamp differences. An indefinite hold uses Int32.MaxValue
        /// seconds.
        /// </summary>
        protected static double PeakHoldTicks
        {
            get
            {
                return Stopwatch.Frequency*
                       (PeakHoldInfinite ? Int32.MaxValue : Singleton<MeterSettings>.Instance.PeakHoldDuration);
            }
        }
        protected static bool OverloadHoldInfinite
        {
            // An OverloadHoldDuration setting of exactly 61 is treated as an indefinite overload
            // hold.
            get { return Singleton<MeterSettings>.Instance.OverloadHoldDuration == 61; }
        }
        protected static double OverloadHoldTicks
        {
            get
            {
                return Stopwatch.Frequency*
                       (OverloadHoldInfinite ? Int32.MaxValue : Singleton<MeterSettings>.Instance.OverloadHoldDuration);
            }
        }
        public double Value { 
            get { return value; }
            internal set
            {
                // The new reading is stored before the hook runs, so overrides compare against it.
                this.value = value;
                OnValueChanged();
            }
        }
        public double PeakHoldVal { 
            get { return peakHoldVal; } 
            internal set { peakHoldVal = value; } 
        }

        public bool Overload
        {
            get { return overload; }
            internal set { overload = value; }
        }

        protected virtual void OnValueChanged()
        {
            
        }

        public void Reset()
        {
            // The setter is used rather than the field, so subclasses also see the NaN reset.
            this.Value = Double.NaN;
        }
    }
}
