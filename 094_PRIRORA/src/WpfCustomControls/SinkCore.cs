using System;
using System.Windows;
using System.Windows.Interop;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <summary>
    /// SinkCore - base of the dragging sinks
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal abstract class SinkCore<T> : IDisposable 
        where T : UIElement, IDraggable
    {
        /// <summary>
        /// Dragged target
        /// </summary>
        private T _target;

        /// <summary>
        /// Gets the target.
        /// </summary>
        /// <value>
        /// The target.
        /// </value>
        public T Target
        {
          get { return _target; }
          private set { _target = value; }
        }

        /// <summary>
        /// Time of last event
        /// </summary>
        private long _timeOfLastUpdate;

        /// <summary>
        /// Gets the time of last event.
        /// </summary>
        /// <value>
        /// Time of last event in timestamp ticks.
        /// </value>
        public long TimeOfLastUpdateInTicks
        {
            get { return _timeOfLastUpdate; }
            private set { _timeOfLastUpdate = value; }
        }
        
        /// <summary>
        /// Gets the measured interval to last event.
        /// </summary>
        /// <value>
        /// The interval.
        /// </value>
        public long IntervalSinceLastUpdate
        {
            // Interval in Stopwatch ticks, not milliseconds.
            get { return CurrentTimestamp - TimeOfLastUpdateInTicks; }
        }

        /// <summary>
        /// Gets a value indicating whether measured interval is large enough by SinkInterval.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [large enough by SinkInterval]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSinkIntervalElapsed
        {
            // Once the first SinkInterval has passed this stays true until ResetLastUpdate is
            // called again.
            get { return IntervalSinceLastUpdate >= SinkInterval; }
        }

        /// <summary>
        /// Resets the time of last event.
        /// </summary>
        protected void ResetLastUpdate()
        {
            TimeOfLastUpdateInTicks = CurrentTimestamp;
        }

        /// <summary>
        /// Get current time, use non virtual method is critical section
        /// </summary>
        /// <returns></returns>
        public static long CurrentTimestamp 
        {
            get
            {
                return System.Diagnostics.Stopwatch.GetTimestamp();
            }
        }


        /// <summary>
        /// Gets the size of the sink interval. - use this function to get sink interval or drag overflow events  
        /// </summary>
        /// <value>
        /// The size of the sink interval - 20 milliseconds.
        /// </value>
        public static double SinkInterval
        {
            // 20 ms expressed in Stopwatch ticks; with a 10,000,000 tick frequency this is
            // 200,000.
            get { return System.Diagnostics.Stopwatch.Frequency * 0.02; }
        }



        /// <summary>
        /// Initializes a new instance of the <see cref="SinkCore&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="target">The child.</param>
        protected SinkCore(T target)
        {
            Target = target;
            // Starting the clock at construction means the first move is held back until one
            // interval has passed.
            ResetLastUpdate();
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="SinkCore&lt;T&gt;"/> class.
        /// </summary>
        ~SinkCore()
        {
            Dispose(false);
        }

        /// <summary>
        /// Perfoms application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// contained child dispose
        /// </summary>
        /// <param name="disposing">when argument is true, it's acceptable to release managed code </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The reference is cleared only on an explicit Dispose; the finalizer path leaves
                // managed fields alone.
                Target = null;
            }
        }
    }
}
