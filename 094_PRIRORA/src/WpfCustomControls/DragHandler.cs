/*
 * Provides the shared base for drag handlers that hold a draggable UI element and throttle its
 * updates by time. Subclasses call MarkUpdated after each applied drag, and IsUpdateDue stays
 * false until the minimum interval has passed again.
 */
namespace WpfCustomControls
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using PRIRORA.WpfCustomControls.Modification;

    internal abstract class DragHandler<TTarget> : IDisposable where TTarget : UIElement, IDraggable
    {
        private TTarget target;
        private long timeOfLastUpdateInTicks;

        protected DragHandler(TTarget target)
        {
            this.Target = target;
            // Stamping the time here means the first update is not due until the interval has
            // passed after construction.
            this.MarkUpdated();
        }

        public static long CurrentTimeInTicks => Stopwatch.GetTimestamp();

        /// <summary>
        /// Stopwatch.Frequency is ticks per second, so this is 20 ms; at 10,000,000 ticks per
        /// second it is 200,000 ticks.
        /// </summary>
        public static double MinimumUpdateIntervalInTicks => Stopwatch.Frequency * 0.02;

        public TTarget Target
        {
            get => this.target;
            private set => this.target = value;
        }

        public long TimeOfLastUpdateInTicks
        {
            get => this.timeOfLastUpdateInTicks;
            private set => this.timeOfLastUpdateInTicks = value;
        }

        public long TicksSinceLastUpdate => CurrentTimeInTicks - this.TimeOfLastUpdateInTicks;

        public bool IsUpdateDue => this.TicksSinceLastUpdate >= MinimumUpdateIntervalInTicks;

        protected void MarkUpdated() => this.TimeOfLastUpdateInTicks = CurrentTimeInTicks;

        public void Dispose() => this.Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) this.Target = default;
        }
    }
}
