using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <summary>
    /// Touch version of the drag helper; it follows a single touch device at a time and speeds up
    /// fast moves.
    /// </summary>
    internal sealed class TouchDragHelper<T> : DragHelper<T>
        where T : UIElement, IDraggable
    {
        private const double DampingThreshold = 40;
        private const double DampingRange = 10;
        private const double DampingTarget = 6;

        private TouchPoint _lastTouchPoint;
        private TouchDevice _currentTouchDevice;

        public TouchDragHelper(T element) : base(element)
        { }

        private TouchPoint LastTouchPoint
        {
            get { return _lastTouchPoint; }
            set { _lastTouchPoint = value; }
        }

        private TouchDevice CurrentTouchDevice
        {
            get { return _currentTouchDevice; }
            set { _currentTouchDevice = value; }
        }

        /// <summary>
        /// Determines whether the touch state indicates that a drag has started.
        /// </summary>
        /// <param name="e">The <see cref="TouchEventArgs" /> instance containing the event data.</param>
        public bool IsDragStarted(TouchEventArgs e)
        {
            // Only the device that began the drag counts, and only after the throttle threshold
            // has passed.
            return (CurrentTouchDevice != null &&
                CurrentTouchDevice.Id == e.TouchDevice.Id &&
                TicksSinceLastUpdate >= Threshold);
        }

        /// <summary>
        /// Generates the start delta.
        /// </summary>
        /// <param name="touchDevice">The touch device.</param>
        /// <returns>Whether the action was successful.</returns>
        public bool StartDrag(TouchDevice touchDevice)
        {
            // While a drag is in progress, a second touch device cannot take it over.
            if (CurrentTouchDevice != null) return false;

            LastTouchPoint = touchDevice.GetTouchPoint(Target);
            if (!touchDevice.Capture(Target)) return false;

            CurrentTouchDevice = touchDevice;

            Target.Focus();

            return true;
        }

        /// <summary>
        /// Updates the delta using the given touch info.
        /// </summary>
        /// <returns>Whether the action was successful.</returns>
        public bool UpdateDrag()
        {
            if (CurrentTouchDevice == null) return false;

            var touchPoint = CurrentTouchDevice.GetTouchPoint(Target);
            var offset = touchPoint.Position - LastTouchPoint.Position;
            LastTouchPoint = touchPoint;

            UpdateTimestamp();

            double xOffset = offset.X, yOffset = offset.Y;
            var absDistance = Math.Abs(xOffset - yOffset);
            var radio = 1.0;

            if (absDistance > DampingThreshold)
            {
                // Above 40 units of combined movement the ratio grows by 1 for every further 10; a
                // move of 60 gives a ratio of 3.
                radio += (absDistance - DampingThreshold) / DampingRange;
            }

            // The result is divided by 6, so slow touch moves change the target less than the same
            // mouse movement would.
            Target.ApplyDrag(radio * (xOffset - yOffset) / DampingTarget);
            return true;
        }

        /// <summary>
        /// Executes teh post-drag implementation.
        /// </summary>
        /// <returns>Whether the action was successful.</returns>
        public bool EndDrag()
        {
            if (CurrentTouchDevice == null) return false;
            CurrentTouchDevice.Capture(null);
            // Clearing the device lets a later StartDrag accept a new touch.
            CurrentTouchDevice = null;
            return true;
        }
    }
}
