/*
 * Drives a drag from a single touch device, with the same begin, update and end sequence as the
 * mouse helper. It remembers which device owns the drag instead of relying on global mouse
 * capture. Updates scale the combined movement down and amplify fast strokes, so small finger
 * jitter moves the target less and quick swipes move it further.
 */
using System;
using System.Windows;
using System.Windows.Input;

using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    internal sealed class TouchDragManipulator<T> : DragManipulator<T>
        where T: UIElement, IDraggable
    {
        private const double AccelerationThreshold = 40d;
        private const double AccelerationDivisor = 10d;
        private const double DragScale = 6d;

        private TouchPoint lastTouchPoint;
        private TouchDevice currentTouchDevice;

        public TouchDragManipulator(T target) : base(target)
        {
        }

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

        public bool ShouldProcess(TouchEventArgs e)
        {
            // Only events from the device that started the drag pass, so a second finger on the
            // element is ignored while a drag is active.
            return (CurrentTouchDevice != null) && (CurrentTouchDevice.Id == e.TouchDevice.Id) && (TicksSinceLastUpdate >= MinimumUpdateIntervalInTicks);
        }

        public bool BeginDrag(TouchDevice touchDevice)
        {
            if (CurrentTouchDevice != null) return false;

            LastTouchPoint = touchDevice.GetTouchPoint(Target);

            // If capture fails, CurrentTouchDevice stays null, so no drag begins and UpdateDrag
            // returns false.
            if (!touchDevice.Capture(Target)) return false;

            CurrentTouchDevice = touchDevice;
            Target.Focus();

            return true;
        }

        public bool UpdateDrag()
        {
            if (CurrentTouchDevice == null) return false;
            var touchPoint = CurrentTouchDevice.GetTouchPoint(Target);
            var delta = touchPoint.Position - LastTouchPoint.Position;
            LastTouchPoint = touchPoint;

            MarkUpdated();

            var dragAmount = delta.X - delta.Y;
            var magnitude = Math.Abs(dragAmount);

            var acceleration = 1.0;
            // Above the threshold the factor grows linearly and keeps the sign of dragAmount. A
            // magnitude of 60 gives 1 + (60 - 40) / 10 = 3, so the target receives 3 * 60 / 6 =
            // 30, while a magnitude of 30 keeps factor 1 and gives 30 / 6 = 5.
            if (magnitude > AccelerationThreshold)
                acceleration += (magnitude - AccelerationThreshold) / AccelerationDivisor;

            Target.ApplyDrag(acceleration * dragAmount / DragScale);

            return true;
        }

        public bool EndDrag()
        {
            if (CurrentTouchDevice == null) return false;
            CurrentTouchDevice.Capture(null);
            // Clearing the device lets BeginDrag accept a new finger.
            CurrentTouchDevice = null;
            return true;
        }
    }
}
