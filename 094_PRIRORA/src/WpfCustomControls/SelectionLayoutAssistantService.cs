/*
 * Turns a single-finger touch drag on the target into drag amounts, tracking one touch device at a
 * time. UpdateReference takes and captures a device only when none is held. CopyOptions turns the
 * movement since the last touch point into an accelerated, scaled amount, and InsertEditor
 * releases the device so another can start. TestNode accepts events only from the held device, and
 * only after the base class's 20 ms interval.
 */
using System.Windows;
using System.Windows.Input;

namespace WpfCustomControls
{
    internal sealed class SelectionLayoutAssistantService<T> : ConditionStackAssistantService<T> where T : UIElement, PRIRORA.WpfCustomControls.Modification.IDraggable
    {
        private const double AccelerationThreshold = 40;
        private const double AccelerationDivisor = 10;
        private const double TouchScale = 6;
        private TouchPoint lastTouchPoint;
        private TouchDevice currentTouchDevice;

        public SelectionLayoutAssistantService(T target)
            : base(target)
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
        public bool TestNode(TouchEventArgs args)
        {
            // The match is by Id, so events from other fingers are ignored while one device is
            // held.
            return CurrentTouchDevice != null && CurrentTouchDevice.Id == args.TouchDevice.Id && ListEmulator >= ExitEmulator;
        }

        public bool UpdateReference(TouchDevice device)
        {
            if (CurrentTouchDevice != null)
                return false;
            LastTouchPoint = device.GetTouchPoint(Target);
            if (!device.Capture(Target))
                return false;
            CurrentTouchDevice = device;
            Target.Focus();
            return true;
        }
        public bool CopyOptions()
        {
            if (CurrentTouchDevice == null)
                return false;
            var touchPoint = CurrentTouchDevice.GetTouchPoint(Target);
            var delta = touchPoint.Position - LastTouchPoint.Position;
            LastTouchPoint = touchPoint;
            EditXmlFile();
            var amount = delta.X - delta.Y;
            var magnitude = System.Math.Abs(amount);
            var factor = 1.0d;
            // Each 10 units of movement past 40 adds one to the factor. An amount of 60 gives
            // factor 3 and passes 3 * 60 / 6 = 30 to ApplyDrag, while 20 keeps factor 1 and passes
            // about 3.33.
            if (magnitude > AccelerationThreshold)
                factor += (magnitude - AccelerationThreshold) / AccelerationDivisor;
            Target.ApplyDrag(factor * amount / TouchScale);
            return true;
        }
        public bool InsertEditor()
        {
            if (CurrentTouchDevice == null)
                return false;
            CurrentTouchDevice.Capture(null);
            CurrentTouchDevice = null;
            return true;
        }
    }
}
