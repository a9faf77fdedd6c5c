/*
 * Touch counterpart of the mouse helper, tracking one TouchDevice at a time. BeginDrag captures
 * that device. Each ContinueDrag turns its movement into an accelerated, scaled amount for
 * ApplyDrag. EndDrag releases the capture and clears the device so a new touch can start.
 */
using PRIRORA.WpfCustomControls.Modification;
using System;
using System.Windows;
using System.Windows.Input;

namespace WpfCustomControls
{

    sealed internal class TouchDragHelper<T> : DragHelperBase<T>
        where T : UIElement, IDraggable
    {

        private
        TouchPoint lastTouchPoint;

        private
        TouchDevice currentTouchDevice;

        public TouchDragHelper(T target)
            : base(target)
        {

        }

        
        private
        TouchPoint LastTouchPoint
        {
            get => lastTouchPoint;
            set => lastTouchPoint = value;
        }

        
        private
        TouchDevice CurrentTouchDevice
        {
            get => currentTouchDevice;
            set => currentTouchDevice = value;
        }

        
        /// <summary>
        /// Counts only moves from the tracked device, and only once the base interval has elapsed;
        /// capture itself is not checked here.
        /// </summary>
        public bool ShouldUpdate(TouchEventArgs e) =>
            CurrentTouchDevice != null &&
            CurrentTouchDevice.Id == e.TouchDevice.Id &&
            TicksSinceLastUpdate >= UpdateIntervalInTicks;

        public bool BeginDrag(TouchDevice device)
        {
            // A second finger is rejected while one is already tracked.
            if (CurrentTouchDevice != null)
                return false;

            LastTouchPoint = device.GetTouchPoint(Target); // Record 'touch down' manipulation

            if (!device.Capture(Target))
                return false;

            // Set only after capture succeeds, so a failed capture leaves the helper idle.
            CurrentTouchDevice = device;

            Target.Focus();

            return true;
        }

        private
        const
        double AccelerationThreshold = 40;

        private
        const
        double AccelerationDivisor = 10;

        private
        const
        double TouchScaleDivisor = 6;

        public bool ContinueDrag()
        {
            if (CurrentTouchDevice == null)
                return false; // Ignore if no touch device is captured

            var touchPoint = CurrentTouchDevice.GetTouchPoint(Target);

            var delta = touchPoint.Position - LastTouchPoint.Position; // Find delta between last and current locations

            LastTouchPoint = touchPoint; // Record latest location

            base.MarkUpdated();

            var amount = delta.X - delta.Y;
            var magnitude = Math.Abs(amount);
            var acceleration = 1D;

            // Moves larger than 40 are boosted linearly. An amount of 60 gives 1 + 20 / 10 = 3, so
            // 3 * 60 / 6 = 30 is applied. An amount of 20 gives only 20 / 6 ≈ 3.33.
            if (magnitude > AccelerationThreshold)
                acceleration += (magnitude - AccelerationThreshold) / AccelerationDivisor;

            Target.ApplyDrag(acceleration * amount / TouchScaleDivisor);

            return true;
        }


        public bool EndDrag()
        {
            // Ignore if no touch device is captured
            if (CurrentTouchDevice == null)
                return false;

            CurrentTouchDevice.Capture(null); // Release the captured touch device

            // Clearing the device lets the next BeginDrag accept a new touch.
            CurrentTouchDevice = null;

            return true;
        }
    }

}
