namespace WpfCustomControls
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using PRIRORA.WpfCustomControls.Modification;
    using Vector = System.Windows.Vector;

    internal sealed class TouchDragHandler<T> : DragHandler<T> where T : UIElement, IDraggable
    {
        private const double AccelerationThreshold = 40d;
        private const double AccelerationDivisor = 10d;
        private const double SensitivityDivisor = 6d;
        private TouchPoint lastTouchPoint;
        private TouchDevice currentTouchDevice;

        public TouchDragHandler(T target) : base(target)
        {
        }

        private TouchPoint LastTouchPoint
        {
            get => this.lastTouchPoint;
            set => this.lastTouchPoint = value;
        }

        private TouchDevice CurrentTouchDevice
        {
            get => this.currentTouchDevice;
            set => this.currentTouchDevice = value;
        }

        public bool CanMove(TouchEventArgs args) => this.CurrentTouchDevice != null
                                                    && this.CurrentTouchDevice.Id == args.TouchDevice.Id
                                                    && this.TicksSinceLastUpdate >= MinimumUpdateIntervalInTicks;

        public bool BeginDrag(TouchDevice device)
        {
            // Only one finger drives the drag, so a second touch while one is active is refused.
            if (this.CurrentTouchDevice != null) return false;

            this.LastTouchPoint = device.GetTouchPoint(this.Target);
            if (!device.Capture(this.Target)) return false;

            this.CurrentTouchDevice = device;
            this.Target.Focus();

            return true;
        }

        public bool UpdateDrag()
        {
            if (this.CurrentTouchDevice is null) return false;

            var touchPoint = this.CurrentTouchDevice.GetTouchPoint(this.Target);
            var delta = touchPoint.Position - this.LastTouchPoint.Position;
            this.LastTouchPoint = touchPoint;

            this.MarkUpdated();

            var amount = delta.X - delta.Y;
            var magnitude = Math.Abs(amount);
            var factor = 1d;

            // Moves beyond 40 units speed up linearly. A 50-unit move gives factor 1 + 10/10 = 2,
            // so ApplyDrag gets 2 * 50 / 6, about 16.7. A 30-unit move keeps factor 1 and gives 5.
            if (magnitude > AccelerationThreshold) factor += (magnitude - AccelerationThreshold) / AccelerationDivisor;

            this.Target.ApplyDrag(factor * amount / SensitivityDivisor);

            return true;
        }

        public bool EndDrag()
        {
            if (this.CurrentTouchDevice == null) return false;

            this.CurrentTouchDevice.Capture(null);
            // Clearing the device lets the next BeginDrag start a new drag.
            this.CurrentTouchDevice = null;

            return true;
        }
    }
}
