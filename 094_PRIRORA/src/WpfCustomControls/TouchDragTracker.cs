/*
 * Does the same for touch, following only the one TouchDevice that started the drag so that other
 * fingers are ignored, and scaling movement with an acceleration curve. BeginDrag accepts a device
 * only when none is tracked and capture succeeds, UpdateDrag applies the scaled delta, and EndDrag
 * releases and forgets the device.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <summary>
    /// 儲存TouchDown和TouchMove事件。只負責儲存和讀取資訊，不做檢測。
    /// </summary>
    internal sealed class TouchDragTracker<T> : DragTrackerBase<T>
        where T : UIElement, IDraggable
    {
        // 常數
        private const double AccelerationThreshold = 40;
        private const double AccelerationDivisor = 10;
        private const double SpeedDivisor = 6;

        // 狀態
        private TouchPoint lastTouchPoint;
        private TouchDevice currentTouchDevice;

        // 屬性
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

        // 一般成員函數
        public TouchDragTracker(T target) : base(target) { }
        public bool CanDrag(TouchEventArgs args)
        {
            // Matches IsIntervalElapsed but also requires the event to come from the tracked
            // finger.
            return 
                CurrentTouchDevice != null && 
                CurrentTouchDevice.Id == args.TouchDevice.Id && 
                TicksSinceLastUpdate >= MinimumIntervalInTicks;
        }
        public bool BeginDrag(TouchDevice device)
        {
            if (CurrentTouchDevice != null) { return false; }
            LastTouchPoint = device.GetTouchPoint(Target);
            if(!device.Capture(Target)) { return false; }
            // The device is stored only after capture succeeds, so a failed capture leaves the
            // tracker idle.
            CurrentTouchDevice = device;
            Target.Focus();
            return true;
        }
        public bool UpdateDrag()
        {
            if (CurrentTouchDevice == null) { return false; }
            TouchPoint touchPoint = CurrentTouchDevice.GetTouchPoint(Target);
            Vector delta = touchPoint.Position - LastTouchPoint.Position;
            LastTouchPoint = touchPoint;
            // Unlike the mouse tracker, the time is stamped before the drag is applied.
            UpdateTime();
            double amount = delta.X - delta.Y;
            double magnitude = Math.Abs(amount);
            double factor = 1.0;
            // Movements larger than 40 are amplified: an amount of 60 gives factor 1 + 20 / 10 = 3
            // and applies 3 * 60 / 6 = 30, while 12 gives factor 1 and applies 2; negative amounts
            // scale the same way.
            if (magnitude > AccelerationThreshold) { factor += (magnitude - AccelerationThreshold) / AccelerationDivisor; }
            Target.ApplyDrag(factor * amount / SpeedDivisor);
            return true;
        }
        public bool EndDrag()
        {
            if (CurrentTouchDevice == null) { return false; }
            CurrentTouchDevice.Capture(null);
            // Clearing the device lets the next BeginDrag accept a new finger.
            CurrentTouchDevice = null;
            return true;
        }
    }
}
