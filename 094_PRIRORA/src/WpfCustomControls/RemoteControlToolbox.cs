using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    abstract class DragHelperBase<TThumb> : IDisposable
        where TThumb : UIElement, IDraggable
    {
        private TThumb target;
        // Timestamp in stopwatch ticks.
        private long timeOfLastUpdateInTicks;

        protected DragHelperBase(TThumb target)
        {
            this.Target = target;
            // The clock starts at construction, so no drag can be applied within 20 ms of creating
            // the helper.
            MarkUpdated();
        }

        public static long CurrentTimestamp => Stopwatch.GetTimestamp();

        /// <summary>
        /// This is a double in ticks, so it is 20 ms whatever the stopwatch frequency is.
        /// </summary>
        public static double MinimumUpdatePeriod => Stopwatch.Frequency * 0.02; // 20 ms

        public TThumb Target
        {
            get { return target; }
            private set { target = value; }
        }

        /// <summary>
        /// Timestamp in stopwatch ticks.
        /// </summary>
        public long TimeOfLastUpdateInTicks
        {
            get { return timeOfLastUpdateInTicks; }
            private set { timeOfLastUpdateInTicks = value; }
        }

        /// <summary>
        /// Period in stopwatch ticks.
        /// </summary>
        public long TimeSinceLastUpdate { get { return CurrentTimestamp - TimeOfLastUpdateInTicks; } }

        public bool IsUpdateDue { get { return TimeSinceLastUpdate >= MinimumUpdatePeriod; } }

        protected void MarkUpdated()
        {
            TimeOfLastUpdateInTicks = CurrentTimestamp;
        }

        /// <summary>
        /// Releases all underlying references.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the references held.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release the held references.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the reference is dropped. Mouse or touch capture still held on the element
                // is not released here.
                Target = null;
            }
        }
    }

    sealed class MouseDragHelper<TThumb>
        : DragHelperBase<TThumb> where TThumb : UIElement, IDraggable
    {
        // Coordinates of mouse pointer position recorded the last
        // time the thumb was captured or dragged.
        private Point lastPosition;

        public MouseDragHelper(TThumb d) : base(d)
        {
        }

        /// <summary>
        /// Gets or sets coordinates of mouse pointer position recorded the last time
        /// the thumb was captured or dragged.
        /// </summary>
        private Point LastPosition
        {
            get { return lastPosition; }
            set { lastPosition = value; }
        }

        /// <summary>
        /// This compares against the Target reference, so after Dispose sets it to null this only
        /// holds when no element has the mouse captured.
        /// </summary>
        public bool IsCaptured => Mouse.Captured == Target;

        public bool CanDrag(MouseEventArgs args)
        {
            return args.LeftButton == MouseButtonState.Pressed
                && IsCaptured && IsUpdateDue;
        }

        public bool TryCapture()
        {
            if (IsCaptured)
            {
                return false;
            }

            // The start position is read before capture so the first Drag measures from the press
            // point. On a failed capture it is still overwritten, which is harmless because Drag
            // needs capture.
            LastPosition = Mouse.GetPosition(Target);

            if (!Mouse.Capture(Target))
            {
                return false;
            }

            Target.Focus();

            return true;
        }

        public bool Drag()
        {
            if (!IsCaptured)
            {
                return false;
            }

            Point position = Mouse.GetPosition(Target);
            Vector delta = position - LastPosition;
            LastPosition = position;

            // Dragging right or up turns the value up, and dragging left or down turns it down,
            // because screen Y grows downward. A diagonal step counts both axes: (3, -3) gives 6.
            double moveDelta = delta.X - delta.Y;

            Target.ApplyDrag(moveDelta);

            MarkUpdated();

            return true;
        }

        public bool Release()
        {
            if (Mouse.Captured != Target)
            {
                return false;
            }

            Mouse.Capture(null);

            return true;
        }
    }

    sealed class TouchDragHelper<TThumb> : DragHelperBase<TThumb>
        where TThumb : UIElement, IDraggable
    {
        // Upper threshold for low speed.
        private const double LowSpeedThreshold = 40;
        // Scale factor for acceleration above LowSpeedThreshold.
        private const double AccelerationScale = 10;
        // Divisor applied to the accelerated drag delta.
        private const double DragDivisor = 6; // value chosen by feel

        // Touchscreen related fields.
        // Last known touch point.
        private TouchPoint lastTouchPoint;

        // Touch device being captured by this thumb instance.
        // This also implies a valid LastTouchPoint value.
        private TouchDevice currentTouchDevice;
        public TouchDragHelper(TThumb d)
            : base(d)
        { }

        private TouchPoint LastTouchPoint
        {
            get { return lastTouchPoint; }
            set { lastTouchPoint = value; }
        }

        private TouchDevice CurrentTouchDevice
        {
            get { return currentTouchDevice; }
            set { currentTouchDevice = value; }
        }

        public bool CanDrag(TouchEventArgs args)
        {
            // Only moves from the device that captured the thumb count. Other fingers are ignored
            // until Release clears CurrentTouchDevice.
            return CurrentTouchDevice != null
                && CurrentTouchDevice.Id == args.TouchDevice.Id
                && TimeSinceLastUpdate >= MinimumUpdatePeriod;
        }

        public bool TryCapture(TouchDevice device)
        {
            // Thumb can be dragged by exactly one touch device at any given time.
            if (CurrentTouchDevice != null)
            {
                return false;
            }

            // LastTouchPoint is set before CurrentTouchDevice. A failed capture leaves the device
            // null, so the stale point is never used.
            LastTouchPoint = device.GetTouchPoint(Target);

            if (!device.Capture(Target))
            {
                return false;
            }

            CurrentTouchDevice = device;

            Target.Focus();

            return true;
        }

        public bool Drag()
        {
            if (CurrentTouchDevice == null)
            {
                return false;
            }

            TouchPoint position = CurrentTouchDevice.GetTouchPoint(Target);
            Vector delta = position.Position - LastTouchPoint.Position;
            LastTouchPoint = position;

            // The timestamp is reset before ApplyDrag. The mouse path resets it after ApplyDrag,
            // so there the time the handler takes also counts toward the 20 ms gap.
            MarkUpdated();

            // Deltas are smaller if drag direction is horisontal (X) or vertical (Y),
            // and are maximal when drag direction is a diagonal.
            double moveDelta = delta.X - delta.Y;

            double absDeltaPixels = Math.Abs(moveDelta);
            double accelerationFactor = 1;
            if (absDeltaPixels > LowSpeedThreshold)
            {
                // Beyond the threshold the factor grows linearly, and the delta is multiplied by
                // it again, so fast swipes grow about quadratically. Example: 60 px gives factor 1
                // + 20/10 = 3 and 3*60/6 = 30; 20 px gives 20/6 ≈ 3.3.
                accelerationFactor += (absDeltaPixels - LowSpeedThreshold) / AccelerationScale;
            }

            Target.ApplyDrag(accelerationFactor * moveDelta / DragDivisor);

            return true;
        }

        public bool Release()
        {
            if (CurrentTouchDevice == null)
            {
                return false;
            }

            // Release input before thumb is modified from handler
            // to improve responsiveness.
            CurrentTouchDevice.Capture(null);
            // After this, the next TryCapture from any device is accepted.
            CurrentTouchDevice = null;

            return true;
        }
    }
}
