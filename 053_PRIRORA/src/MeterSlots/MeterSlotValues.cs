using System.Diagnostics;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;

namespace MeterSlots
{
    /// <summary>
    /// One meter slot: the current level, the held peak and the overload flag. NaN means no value.
    /// Subclasses (PeakHoldRefresher, PeakHoldOverloadRefresher) refresh the peak and overload
    /// each time a level is written.
    /// </summary>
    internal class MeterSlotValues
    {
        private double m_Level = double.NaN;

        /// <summary>
        /// Fields that the meter source writes itself; a refresher leaves these alone.
        /// </summary>
        public ManuallyUpdatedFields ManuallyUpdatedFields { get; set; }

        /// <summary>
        /// Peak hold time in Stopwatch ticks; the infinity setting holds for int.MaxValue seconds.
        /// </summary>
        protected static double PeakHoldTicks =>
            Stopwatch.Frequency * (Singleton<MeterSettings>.Instance.PeakHoldDuration == MeterSettings.PeakHoldInfinity
                ? int.MaxValue
                : Singleton<MeterSettings>.Instance.PeakHoldDuration);

        /// <summary>
        /// Overload hold time in Stopwatch ticks; the infinity setting holds for int.MaxValue seconds.
        /// </summary>
        protected static double OverloadHoldTicks =>
            Stopwatch.Frequency * (Singleton<MeterSettings>.Instance.OverloadHoldDuration == MeterSettings.OverLoadInfinity
                ? int.MaxValue
                : Singleton<MeterSettings>.Instance.OverloadHoldDuration);

        /// <summary>
        /// Current level. A level flagged as manually updated is kept, but the refresh still runs.
        /// </summary>
        public double SlotVal
        {
            get { return m_Level; }
            internal set
            {
                if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.SlotVal))
                {
                    m_Level = value;
                }

                OnSlotValSet();
            }
        }

        public double PeakHoldVal { get; internal set; } = double.NaN;

        public bool Overload { get; internal set; }

        /// <summary>
        /// Clears level, peak and overload.
        /// </summary>
        public void Clear()
        {
            SlotVal = double.NaN;
            PeakHoldVal = double.NaN;
            Overload = false;
        }

        /// <summary>
        /// Called after every level write.
        /// </summary>
        protected virtual void OnSlotValSet()
        {
        }
    }
}
