/*
 * Shared base for pointer-drag helpers that forward movement to an element implementing
 * IDraggable, and that limit how often movement is forwarded. Subclasses call MarkUpdated after
 * each applied drag. IsUpdateDue then compares the Stopwatch ticks elapsed since that call with a
 * fixed minimum interval.
 */
using System;
using System.Diagnostics;
using System.Windows;

using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    internal abstract class DragManipulator<T> : IDisposable
        where T: UIElement, IDraggable
    {
        private T target;
        private long timeOfLastUpdateInTicks;

        protected DragManipulator(T target)
        {
            Target = target;
            // Starting the clock here means IsUpdateDue stays false until the interval has passed
            // after construction.
            MarkUpdated();
        }

        public static long CurrentTimeInTicks
        {
            get { return Stopwatch.GetTimestamp(); }
        }

        public static double MinimumUpdateIntervalInTicks
        {
            // Frequency is Stopwatch ticks per second, so this is the tick count of 20
            // milliseconds, compared as a double against the long tick difference.
            get { return Stopwatch.Frequency * 0.02; }
        }

        public T Target
        {
            get { return target; }
            private set { target = value; }
        }

        public long TimeOfLastUpdateInTicks
        {
            get { return timeOfLastUpdateInTicks; }
            private set { timeOfLastUpdateInTicks = value; }
        }

        public long TicksSinceLastUpdate
        {
            get { return CurrentTimeInTicks - TimeOfLastUpdateInTicks; }
        }

        public bool IsUpdateDue
        {
            get { return TicksSinceLastUpdate >= MinimumUpdateIntervalInTicks; }
        }

        protected void MarkUpdated()
        {
            TimeOfLastUpdateInTicks = CurrentTimeInTicks;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) Target = null;
        }
    }
}
