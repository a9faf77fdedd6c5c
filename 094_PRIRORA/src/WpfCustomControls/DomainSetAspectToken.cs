using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls {
    /// <summary>
    /// Base for input-specific trackers; holds the dragged element and the time of the last applied
    /// movement, which decides whether an input counts as a drag or a tap.
    /// </summary>
    internal abstract class DragTracker<T> : IDisposable where T : UIElement, IDraggable {
        private T target;
        
        private long timeOfLastUpdateInTicks;

        protected DragTracker(T target) {
            Target = target;
            // Starting the clock at construction means a tracker reports no drag until 20 ms after
            // it was created.
            UpdateLastUpdateTime();
        }
        
        // Gets the current timestamp (in ticks).
        public static long CurrentTimeInTicks {
            get {
                // Stopwatch ticks, not DateTime ticks; they only compare with other Stopwatch
                // timestamps and divide by Stopwatch.Frequency.
                return Stopwatch.GetTimestamp();
            }
        }

        // Return the time delay, in ticks from the moment a touch was
        // captured until the time we require before processing the new
        // drag operation as a movement.
        public static double DragDelayInTicks {
            get {
                // Based on the frequency (number of ticks per second), 
                // return the number of ticks per 20 milliseconds.
                return Stopwatch.Frequency * 0.02;
            }
        }

        public T Target {
            get {
                return target;
            }
            private set {
                target = value;
            }
        }

        // Gets or sets the timestamp of when the last update was made (in ticks).
        public long TimeOfLastUpdateInTicks {
            get {
                return timeOfLastUpdateInTicks;
            }
            private set {
                timeOfLastUpdateInTicks = value;
            }
        }

        // Gets the time elapsed since the last update in ticks.
        public long ElapsedTicks {
            get {
                // Always non-negative while the timestamp source is monotonic; this grows until
                // the next UpdateLastUpdateTime call.
                return CurrentTimeInTicks - TimeOfLastUpdateInTicks;
            }
        }

        // Gets a value signifying whether enough time has elapsed for
        // us to assume that we've been dragging, not tapping.
        public bool HasDragDelayElapsed {
            get {
                // Compare the times.
                return ElapsedTicks >= DragDelayInTicks;
            }
        }

        // Force an update of the last updated time.
        protected void UpdateLastUpdateTime() {
            TimeOfLastUpdateInTicks = CurrentTimeInTicks;
        }

        #region IDisposable Implementation 
        
        ~DragTracker() {
            // No unmanaged state is held, so the finalizer path releases nothing.
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                // After disposal Target is null, so any later BeginDrag or UpdateDrag would
                // dereference null.
                Target = null;
            }
        }
        
        #endregion
    }

    // This class is only Designed for WPF.
    internal sealed class MouseDragTracker<T> : DragTracker<T> where T : UIElement, IDraggable {
        #region Member Variable Declarations

        private Point lastPosition;
        
        #endregion

        // Constructor.
        public MouseDragTracker(T element)
            : base(element) {
        }

        // Gets or sets the last known position of the mouse.
        private Point LastPosition {
            get {
                return lastPosition;
            }
            set {
                lastPosition = value;
            }
        }

        // Gets a value indiciating whether the mouse for the action
        // that was performed is the current mouse captured by us.
        public bool HasMouseCapture {
            get {
                // Compare.
                return ReferenceEquals(Mouse.Captured, Target);
            }
        }
        
        // Determines whether the drag operation is still in progress.
        public bool IsDragActive(MouseEventArgs e) {
            // If moving and we haven't timed out, and still belongs to
            // us, return true.
            return e.LeftButton == MouseButtonState.Pressed &&
                   HasMouseCapture && HasDragDelayElapsed;
        }

        #region Input Event Handlers

        // Handles the MouseLeftDown event.
        public bool BeginDrag() {
            // If this item already captured the mouse, ignore event.
            if (HasMouseCapture) {
                return false;
            }
            // The start position is read before capture so the first move measures from where the
            // press happened.
            LastPosition = Mouse.GetPosition(Target);
            // Capture can fail, for example when the element is disabled or not visible; the drag
            // then never starts.
            if (!Mouse.Capture(Target)) {
                return false;
            }
            // Update Z-Order.
            Target.Focus();
            
            return true;
        }

        // Handles the MouseMove event.
        public bool UpdateDrag() {
            if (!HasMouseCapture) {
                return false;
            }
            Point current = Mouse.GetPosition(Target);
            // Deltas are in the target's own coordinates, so a target that moves under the mouse
            // shifts later readings too.
            Vector delta = current - LastPosition;
            
            // Update...
            LastPosition = current;
            
            // Calculate.
            double value = delta.X - delta.Y;
            // Apply to the item being dragged.
            Target.ApplyDrag(value);
            // Each applied move restarts the clock, so IsDragActive stays false until 20 ms pass
            // without an update.
            UpdateLastUpdateTime();
            return true;
        }

        // Handles the MouseLeftUp event.
        public bool EndDrag() {
            // If the item did not capture the mouse, ignore event.
            if (!ReferenceEquals(Mouse.Captured, Target)) {
                return false;
            }
            // Release the capture and return.
            Mouse.Capture(null);
            return true;
        }
        
        #endregion
    }
}
