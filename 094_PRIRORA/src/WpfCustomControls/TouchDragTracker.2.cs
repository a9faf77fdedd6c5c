using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls {
    /// <summary>
    /// Tracks one touch device at a time; a second finger is refused while the first is captured.
    /// </summary>
    internal sealed class TouchDragTracker<T> : DragTracker<T> where T : UIElement, IDraggable {
        #region Member Declarations

        private const double AccelerationThreshold = 40.0;
        private const double AccelerationDivisor = 10.0;
        /// <summary>
        /// Also used as the divisor for the applied amount, so a move of exactly 6 units gives a
        /// value of 1 before boost.
        /// </summary>
        private const double MaxDelta = 6.0;
        
        private TouchPoint lastTouchPoint;
        private TouchDevice currentTouchDevice;

        #endregion

        public TouchDragTracker(T element) : base(element) {
        }
        
        // Gets/Sets the last touch point.
        private TouchPoint LastTouchPoint {
            get {
                return lastTouchPoint;
            }
            set {
                lastTouchPoint = value;
            }
        }

        // Gets/Sets the current touch device.
        private TouchDevice CurrentTouchDevice {
            get {
                return currentTouchDevice;
            }
            set {
                currentTouchDevice = value;
            }
        }
        
        // Use the current e to work out whether the currently
        // active touch device is in the event argument array of 
        // touches.
        public bool IsDragActive(TouchEventArgs e) {
            // Make sure the current touch device is also one of the current
            // event arguments touch points.
            return (CurrentTouchDevice != null &&
                    (CurrentTouchDevice.Id == e.TouchDevice.Id &&
                     ElapsedTicks >= DragDelayInTicks));
        }

        // Handles the TouchDown event.
        public bool BeginDrag(TouchDevice touchDevice) {
            if (CurrentTouchDevice != null) {
                return false;
            }
            // Read before capture so the first move measures from the touch-down point.
            LastTouchPoint = touchDevice.GetTouchPoint(Target);
            if (!touchDevice.Capture(Target)) {
                return false;
            }
            // Stored only after a successful capture, so a failed capture leaves the tracker free
            // for the next touch.
            CurrentTouchDevice = touchDevice;
            // Update Z-Order.
            Target.Focus();
            
            return true;
        }

        // Handles the TouchMove event.
        public bool UpdateDrag() {
            // If no device, return false.
            if (CurrentTouchDevice == null) {
                return false;
            }
            // Get the touch point.
            TouchPoint touch = CurrentTouchDevice.GetTouchPoint(Target);
            // Update.
            Vector delta = touch.Position - LastTouchPoint.Position;
            // When the user's finger slides away quickly, we get large
            // horizontal deltas one or two times.  We ignore those unless
            // there is noticeable vertical movement as well.
            if (!(Math.Abs(delta.X) < MaxDelta) && !(Math.Abs(delta.Y) > MaxDelta)) {
                LastTouchPoint = touch;
                return false;
            }
            LastTouchPoint = touch;
            UpdateLastUpdateTime();
            // Work out a value for how far to move the 
            // thumb.  Think of someone's finger as
            // if it were on wheels.  It might rotate, but
            // usually there is some horizontal movement as
            // well, especially when the finger is in the 
            // very centre of the thumb.  Since we'll just
            // ignore totally vertical movement, we need to
            // subtract off the vertical, so that we get the 
            // same effect wherever the finger is in the thumb,
            // all the way from left to right.
            // If your eyes can't see the "wheels" metaphor,
            // then try it this way:
            // When the finger is at the far left of the thumb,
            // "up/down" movements move left.  In a rectangular
            // coordinate system that would be "left = +y".
            // When the user's finger is at the far right of
            // the thumb, "up/down" movements should move the
            // thumb right.  Another way of putting it is :
            // "right = y".  When we average the two out, we get
            // "adjusted x = x - y".
            double value = delta.X - delta.Y;

            double drift = Math.Abs(value);
            double boost = 1.0;
            // Accelerate larger movements.
            if (drift > AccelerationThreshold) {
                // Grows linearly past 40: a raw value of 60 gives boost 1 + (60 - 40)/10 = 3, so
                // the applied amount is 3 × 60 / 6 = 30.
                boost += (((drift - AccelerationThreshold) / AccelerationDivisor));
            }
            Target.ApplyDrag(boost * value / MaxDelta);
            return true;
        }

        // Handle the TouchUp event.
        public bool EndDrag() {
            // If no device is active, ignore.
            if (CurrentTouchDevice == null) {
                return false;
            }
            // Capture is released before the device is cleared, since the device reference is
            // needed to release it.
            CurrentTouchDevice.Capture(null);
            CurrentTouchDevice = null;

            return true;
        }
    }
}
