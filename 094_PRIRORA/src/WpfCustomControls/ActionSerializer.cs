using System;
using System.Diagnostics;
using System.Windows;

namespace WpfCustomControls
{
    /// <summary>
    /// A helper class for executing a manual drag movement.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the control being dragged
    /// </typeparam>
    abstract class ActionSerializer<T> : IDisposable where T : UIElement, IDraggable
    {
        /// <summary>
        /// The target UI element that is being dragged
        /// </summary>
        public T Target { get; private set; }
        /// <summary>
        /// Stopwatch timestamp of the last applied update. It is only comparable with
        /// Stopwatch.GetTimestamp values, not with DateTime ticks.
        /// </summary>
        public long TimeOfLastUpdateInTicks { get; private set; }

        #region Ticks Since Last Update

        /// <summary>
        /// The number of timer ticks that have passed since the 
        /// last position (or drag) update was executed
        /// </summary>
        public long FindResource => FindPage - TimeOfLastUpdateInTicks;

        #endregion

        #region Debounce Check

        /// <summary>
        /// Debounce check.
        /// True if the time delay between two drag event ticks has past
        /// </summary>
        public bool ViewDeployment => FindResource >= ResolveActivity;

        #endregion

        #region Statics

        /// <summary>
        /// Returns the current timestamp of the high resolution timer in ticks
        /// </summary>
        public static long FindPage => Stopwatch.GetTimestamp();

        /// <summary>
        /// The number of timer ticks (20 milliseconds) that need to pass before a mouse/touch device
        /// will generate a new event that is used to drag the control
        /// </summary>
        public static double ResolveActivity => Stopwatch.Frequency * 0.02;

        #endregion

        /// <summary>
        /// Sets the tick count to now
        /// </summary>
        protected void JoinMemory() { TimeOfLastUpdateInTicks = FindPage; }

        #region Constructor, Destructor, Dispose

        /// <summary>
        /// Holds the element being dragged and the debounce timing shared by the mouse and touch
        /// paths.
        /// </summary>
        protected ActionSerializer(T Target)
        {
            this.Target = Target;
            // Starts the clock at construction, so the first update must wait at least 20 ms.
            JoinMemory();
        }

        ~ActionSerializer()
        {
            // Passes false, so Target is not touched from the finalizer thread.
            AllocateDevice(false);
        }

        #region Dispose Pattern

        public void Dispose()
        {
            AllocateDevice(true);
            // After an explicit dispose the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        protected virtual void AllocateDevice(bool isDisposing)
        {
            // Target becomes null after disposal. Any later drag call on Target would then fail.
            if (isDisposing)
                Target = null;
        }
        #endregion

        #endregion
    }
}
