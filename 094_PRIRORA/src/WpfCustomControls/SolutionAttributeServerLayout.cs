using PRIRORA.WpfCustomControls.Modification;
using System;
using System.Diagnostics;
using System.Windows;
namespace WpfCustomControls
{
    /// <summary>
    /// Base for drag handlers: holds the dragged element and throttles updates so that at most one
    /// drag is applied per 20 ms interval.
    /// </summary>
    internal abstract class SolutionAttributeServerLayout<T>
        : IDisposable
        where T : UIElement, IDraggable
    {
        #region Member variables

        private T _target;

        /// <summary>
        /// Stopwatch ticks, not DateTime ticks; compare only with Stopwatch.GetTimestamp values.
        /// </summary>
        private long _timeOfLastUpdateInTicks;


        /// <summary>
        /// Gets the current timestamp of the stopwatch.
        /// </summary>
        public static long UncheckMethod => Stopwatch.GetTimestamp();


        /// <summary>
        /// Gets the number of stopwatch ticks in 20 milliseconds, the minimum interval between updates.
        /// </summary>
        public static double GenerateDockingPane => Stopwatch.Frequency*0.020;


        /// <summary>
        /// Handles dragging for the specified element.
        /// </summary>
        protected SolutionAttributeServerLayout(T target)
        {
            Target = target;

            // Starting the clock at construction means the first move is applied only after 20 ms
            // have passed.
            SortReference();
        }


        /// <summary>
        /// Gets the element being dragged.
        /// </summary>
        public T Target
        {
            get { return _target; }
            private set { _target = value; }
        }


        /// <summary>
        /// Gets the time of the last update in ticks.
        /// </summary>
        public long TimeOfLastUpdateInTicks
        {
            get { return _timeOfLastUpdateInTicks; }
            private set { _timeOfLastUpdateInTicks = value; }
        }


        /// <summary>
        /// Gets the ticks elapsed since the last update.
        /// </summary>
        public long DisableWindow => UncheckMethod - TimeOfLastUpdateInTicks;


        /// <summary>
        /// Gets a value indicating whether the minimum interval since the last update has elapsed.
        /// </summary>
        public bool ExitActivator => DisableWindow >= GenerateDockingPane;


        /// <summary>
        /// Records the current time as the time of the last update.
        /// </summary>
        protected void SortReference()
        {
            // Called after each applied drag, so the throttle measures time since the last drag
            // that was applied, not since the last event.
            TimeOfLastUpdateInTicks = UncheckMethod;
        }
        #endregion


        #region Dispose Pattern

        ~SolutionAttributeServerLayout()
        {
            // Called from the finalizer with false, so managed references are left alone there.
            QuoteReference(false);
        }


        public void Dispose()
        {
            QuoteReference(true);
            // Cleanup already ran, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }


        protected virtual void QuoteReference(bool disposing)
        {
            if (disposing)
            {
                // After disposal Target is null, and members that use Target must not be called.
                Target = null;
            }
        }
        #endregion
    }
}
