using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <inheritdoc/>
    internal sealed class DriveDialogEditor<TDraggable> : DockingPaneContextDialogEditor<TDraggable>
        where TDraggable : UIElement, IDraggable
    {
        private const double dragSpeedDampingFactor = 40.0;    // Number of pixels covered in a single drag update call at normal (1x) speed (controls when damping begins)
        private const double acceleration = 10.0;              // Rate of drag acceleration (increase in speed gain due to acceleration) per 100% of damping overflow);
        private const double dragToScrollPositionRatio = 6.0;  // Approx. 6.0 pixels of drag delta to 1 pixel of scroll position delta

        private TouchPoint lastTouchPoint;
        private TouchDevice currentTouchDevice;

        public DriveDialogEditor(TDraggable draggable)
            : base(draggable)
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

        public bool CloneQueue(TouchEventArgs e)
        {
            // Only the device that started the drag counts, and only once the 20ms update period
            // has passed.
            return CurrentTouchDevice != null && CurrentTouchDevice.Id == e.TouchDevice.Id && SaveTreeNode >= GenerateStore;
        }

        public bool DisconnectToolbox(TouchDevice device)
        {
            // Only one touch device can drive a drag at a time, so later fingers are ignored until
            // release.
            if (CurrentTouchDevice != null)
            {
                return false;
            }

            LastTouchPoint = device.GetTouchPoint(Target);
            if (!device.Capture(Target))
            {
                return false;
            }

            // The device is stored only after capture succeeds, so a failed capture leaves no drag
            // in progress.
            CurrentTouchDevice = device;
            Target.Focus();
            return true;
        }

        public bool UncheckConnection()
        {
            if (CurrentTouchDevice == null)
            {
                return false;
            }

            TouchPoint p = CurrentTouchDevice.GetTouchPoint(Target);
            Vector v = p.Position - LastTouchPoint.Position;
            LastTouchPoint = p;
            // The timer restarts before the drag is applied, unlike the mouse path, which restarts
            // it afterwards.
            CopyWindow();

            var delta = v.X - v.Y;

            // Fast touch drags are amplified: beyond the damping threshold the delta is scaled up
            // in proportion to how far the threshold is exceeded
            var deltaAbs = Math.Abs(delta);
            double deltaMultiplier = 1.0;
            if (deltaAbs > dragSpeedDampingFactor)
            {
                // With a threshold of 40 and a rate of 10, a delta of 60 gives a multiplier of 1 +
                // 20/10 = 3.
                deltaMultiplier += (deltaAbs - dragSpeedDampingFactor) / acceleration;
            }

            // A delta of 60 therefore applies 3 * 60 / 6 = 30, while a delta of 12 applies 2.
            Target.ApplyDrag(deltaMultiplier * delta / dragToScrollPositionRatio);
            return true;
        }

        public bool ProcessDrive()
        {
            if (CurrentTouchDevice == null)
            {
                return false;
            }

            // Releasing capture and clearing the device lets a new touch start a drag.
            CurrentTouchDevice.Capture(null);
            CurrentTouchDevice = null;
            return true;
        }
    }
}
