using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <summary>
    /// MouseDraggingSink handles dragging
    /// it's derived from SinkCore 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal sealed class MouseDraggingSink<T> : SinkCore<T> where T : UIElement, IDraggable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="target">The child.</param>
        public MouseDraggingSink(T target) : base(target) { }

        /// <summary>
        /// Holds last mouse position to measure distance between current and the last one
        /// </summary>
        private Point _lastPosition;

        /// <summary>
        /// Gets or sets the last position.
        /// </summary>
        /// <value>
        /// The last position (usually last mouse position.
        /// </value>
        private Point LastPosition
        {
            get { return _lastPosition; }
            set { _lastPosition = value; }
        }

        /// <summary>
        /// Gets a value indicating whether mouse capture is on the control
        /// </summary>
        /// <value>
        ///   <c>true</c> if the mouse is captured by the target; otherwise, <c>false</c>.
        /// </value>
        public bool IsMouseCaptured
        {
            get { return Object.ReferenceEquals(Mouse.Captured, Target); }
        }

        /// <summary>
        /// Runs the dragging sinking. - argument left button is always pressed
        /// </summary>
        /// <param name="e">The instance containing the event data.</param>
        /// <returns>
        /// return true if drag sink is to be put run
        /// </returns>
        public bool ShouldSink(MouseEventArgs e)
        {
            // All three conditions are required: left button down, this target owns the mouse
            // capture, and the rate limit has elapsed.
            return e.LeftButton == MouseButtonState.Pressed && IsMouseCaptured && IsSinkIntervalElapsed;
        }

        /// <summary>
        /// Records the drag start point
        /// </summary>
        /// <returns>
        /// true if the drag start point has successfully captured
        /// </returns>
        public bool StartDrag()
        {
            // A capture already held means a drag is in progress, so a second start is refused.
            if (IsMouseCaptured)
            {
                return false;
            }
            // The start point is read before capturing so the first Drag measures from the press
            // position.
            LastPosition = Mouse.GetPosition(Target);
            if (!Target.CaptureMouse())
            {
                return false;
            }                
            T mainWindow = Target;
            mainWindow.Focus();
            return true;
        }

        /// <summary>
        /// Calculates the drag delta and calls the drag event
        /// </summary>
        /// <returns>
        /// true if the mouse has captured (i.e. the drag has been initiated)
        /// </returns>
        public bool Drag()
        {
            if (!IsMouseCaptured)
            {
                return false;
            }
            Point p = Mouse.GetPosition(Target);
            Vector delta = p - LastPosition;
            LastPosition = p;
            // Right and up both increase the value, because screen y grows downward. Example: 3 px
            // right and 2 px up give 3 - (-2) = 5.
            double dd = delta.X - delta.Y;
            T dragTarget = Target;
            dragTarget.ApplyDrag(dd);
            // The rate-limit clock restarts only after a drag has been applied.
            ResetLastUpdate();
            return true;
        }

        /// <summary>
        /// Releases the mouse capture
        /// </summary>
        /// <returns>
        /// true if the mouse has captured (i.e. releasing it makes sense)
        /// </returns>
        public bool EndDrag()
        {
            if (!Object.ReferenceEquals(Mouse.Captured, Target))
            {
                return false;
            }
            Mouse.Capture(null);
            return true;
        }
    }
}
