/*
 * Turns a single-finger touch drag on the target into accelerated single-axis drag steps.
 * OrderActivity claims one touch device and captures it. SearchProject accepts only move events
 * from that device once the shared throttle interval has passed. ClosePage applies the scaled
 * movement, and ViewDialog releases the device. The stored device marks the drag, so a second
 * finger is refused until the first is released.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    internal sealed class MenuSiteMenuItemManager<T>
        : OutlineProviderMenuItemManager<T>
        where T : UIElement, IDraggable
    {
        private const double AccelerationThresholdPixels = 40;
        private const double AccelerationDivisor = 10;
        private const double DragDivisor = 6;

        public MenuSiteMenuItemManager(T target)
            : base(target)
        {
        }

        private TouchPoint LastTouchPoint { get; set; }

        private TouchDevice CurrentTouchDevice { get; set; }

        public bool SearchProject(TouchEventArgs value)
        {
            return CurrentTouchDevice != null
                && CurrentTouchDevice.Id == value.TouchDevice.Id
                && DetachWindow >= IncreaseConnection;
        }

        public bool OrderActivity(TouchDevice touchDevice)
        {
            if (CurrentTouchDevice != null)
            {
                return false;
            }

            // The starting point is read before capture, so the first ClosePage measures from
            // where the touch began.
            LastTouchPoint = touchDevice.GetTouchPoint(Target);

            if (!touchDevice.Capture(Target))
            {
                return false;
            }

            CurrentTouchDevice = touchDevice;
            Target.Focus();
            return true;
        }

        public bool ClosePage()
        {
            if (CurrentTouchDevice == null)
            {
                return false;
            }

            TouchPoint touchPoint = CurrentTouchDevice.GetTouchPoint(Target);
            Vector movement = touchPoint.Position - LastTouchPoint.Position;
            LastTouchPoint = touchPoint;

            ListPackage();

            double projectMove = movement.X - movement.Y;

            double mostDistance = Math.Abs(projectMove);

            double reaction = 1;

            // Movement beyond 40 px per step is boosted: a step of 60 gives reaction 1 + (60 - 40)
            // / 10 = 3, so ApplyDrag gets 3 * 60 / 6 = 30, while a step of 12 gives just 12 / 6 =
            // 2.
            if (mostDistance > AccelerationThresholdPixels)
            {
                reaction += (mostDistance - AccelerationThresholdPixels) / AccelerationDivisor;
            }

            Target.ApplyDrag((reaction * projectMove) / DragDivisor);

            return true;
        }

        public bool ViewDialog()
        {
            if (CurrentTouchDevice == null)
            {
                return false;
            }

            CurrentTouchDevice.Capture(null);
            CurrentTouchDevice = null;
            return true;
        }
    }
}
