/*
 * Base for meter slots: the level setter stores a value unless it is flagged as manually set, then
 * always calls the virtual ResolveRegistry so subclasses can derive peak and overload state. Hold
 * windows are read from the MeterSettings singleton on each access and converted to Stopwatch
 * ticks.
 */
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;

namespace MeterSlots
{
    internal class WindowInvoker
    {
        private ManuallyUpdatedFields _manuallyUpdatedFields;
        public const double currentSyncObject = double.NaN;
        private double _peakHoldVal;

        private double _level = double.NaN;
        private bool _isOverLimit = false;

        public WindowInvoker()
        {
        }

        public ManuallyUpdatedFields ManuallyUpdatedFields
        {
            get { return _manuallyUpdatedFields; }
            set { _manuallyUpdatedFields = value; }
        }

        protected static bool BatchBuildAspect => (Singleton<MeterSettings>.Instance.PeakHoldDuration == 11d);
        /// <summary>
        /// Seconds times Stopwatch.Frequency gives ticks, for example 2 seconds at 10,000,000 ticks
        /// per second gives 20,000,000; when PeakHoldDuration equals 11, int.MaxValue seconds are
        /// used instead, so the hold does not lapse in practice.
        /// </summary>
        protected static double CopyLine => System.Diagnostics.Stopwatch.Frequency * (BatchBuildAspect ? (double)int.MaxValue : Singleton<MeterSettings>.Instance.PeakHoldDuration);
        protected static bool SaveMemory => (Singleton<MeterSettings>.Instance.OverloadHoldDuration == 61d);
        protected static double ProcessStore => System.Diagnostics.Stopwatch.Frequency * (SaveMemory ? (double)int.MaxValue : Singleton<MeterSettings>.Instance.OverloadHoldDuration);

        public double EnableDisk
        {
            get
            {
                return _level;
            }
            internal set
            {
                if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.SlotVal))
                {
                    _level = value;
                }

                // Runs even when the new value was ignored, so derived state still refreshes.
                ResolveRegistry();
            }
        }

        public double PeakHoldVal
        {
            get
            {
                return _peakHoldVal;
            }
            internal set
            {
                _peakHoldVal = value;
            }
        }

        public bool Overload
        {
            get
            {
                return _isOverLimit;
            }
            internal set
            {
                _isOverLimit = value;
            }
        }

        protected virtual void ResolveRegistry()
        {
        }

        public void InsertBuilder()
        {
            EnableDisk = double.NaN;
        }
    }
}
