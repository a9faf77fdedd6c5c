using System;
using System.Diagnostics;
using System.Windows;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <summary>
    /// Base for the drag helpers; it holds the target and the time of the last update in Stopwatch
    /// ticks for throttling.
    /// </summary>
    internal abstract class DragHelper<T> : IDisposable
        where T : UIElement, IDraggable
    {
        private T _target;
        private long _timeOfLastUpdateInTicks;

        protected DragHelper(T element)
        {
            Target = element;
            // Stamping at construction means the first drag check has to wait a full threshold.
            UpdateTimestamp();
        }

        /// <summary>
        /// Timestamp in ticks sample
        /// </summary>
        public static long CurrentTimestamp
        {
            get { return Stopwatch.GetTimestamp(); }
        }

        /// <summary>
        /// Returns a threshold of 0.02 s in Stopwatch ticks to prevent flickering.
        /// </summary>
        /// <value>The threshold.</value>
        public static double Threshold
        {
            // This is 0.02 s expressed in Stopwatch ticks; at 10,000,000 ticks per second that is
            // 200,000.
            get { return (Stopwatch.Frequency * 0.02); }
        }

        public T Target
        {
            get { return _target; }
            private set { _target = value; }
        }

        public long TimeOfLastUpdateInTicks
        {
            get { return _timeOfLastUpdateInTicks; }
            private set { _timeOfLastUpdateInTicks = value; }
        }

        public long TicksSinceLastUpdate
        {
            get { return (CurrentTimestamp - TimeOfLastUpdateInTicks); }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="DragHelper{T}" /> is dirty.
        /// Dirty equals true if the last update is at least the threshold ago.
        /// </summary>
        public bool IsDirty
        {
            get { return TicksSinceLastUpdate >= Threshold; }
        }

        protected void UpdateTimestamp()
        {
            TimeOfLastUpdateInTicks = CurrentTimestamp;
        }

        ~DragHelper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the target reference is released; mouse or touch capture stays as it is.
            if (disposing)
                Target = null;
        }
    }
}
