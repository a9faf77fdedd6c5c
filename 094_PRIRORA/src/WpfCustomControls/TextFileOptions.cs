/*
 * Runs a touch drag on Target for one touch device at a time: CopyTemplate captures that device,
 * QuoteLine scales each movement before passing it to Target.ApplyDrag, and EnableAspect releases
 * and forgets the device so a new touch can start. PublishOutline accepts only events from the
 * tracked device once 20 milliseconds have passed.
 */
using System;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;
using PRIRORA.WpfCustomControls;

namespace WpfCustomControls {
    internal sealed class TextFileOptions<T> : TextFileAttribute<T> where T : System.Windows.UIElement, IDraggable {
        private const double dragMinPoint = 40.0;
        private const double speedThreshold = 10.0;
        private const double speedScale = 6.0;

        private TouchPoint LastTouchPoint { get; set; }
        private TouchDevice CurrentTouchDevice { get; set; }

        public TextFileOptions(T t) : base(t) { }

        public bool PublishOutline(TouchEventArgs e) => CurrentTouchDevice != null && CurrentTouchDevice.Id == e.TouchDevice.Id && ReplaceDisk >= SplitReference;

        public bool CopyTemplate(TouchDevice touchDevice) {
            if(CurrentTouchDevice != null) return false;

            LastTouchPoint = touchDevice.GetTouchPoint(Target);
            if(!touchDevice.Capture(Target)) return false;

            CurrentTouchDevice = touchDevice;
            Target.Focus();
            return true;
        }

        public bool QuoteLine() {
            if(CurrentTouchDevice == null) return false;

            var currentTouchPoint = CurrentTouchDevice.GetTouchPoint(Target);
            var delta = currentTouchPoint.Position - LastTouchPoint.Position;
            LastTouchPoint = currentTouchPoint;

            NavigateContext();

            var percentageLeft = delta.X - delta.Y;
            var afs = Math.Abs(percentageLeft);
            var multiplier = 1.0;
            // Movement beyond 40 units speeds up the drag: a raw value of 60 gives a multiplier of
            // 1 + 20 / 10 = 3 and applies 3 * 60 / 6 = 30, while a raw value of 30 applies just 30
            // / 6 = 5.
            if(afs > dragMinPoint) {
                multiplier += (afs - dragMinPoint) / speedThreshold;
            }
            Target.ApplyDrag(multiplier * percentageLeft / speedScale);

            return true;
        }

        public bool EnableAspect() {
            if(CurrentTouchDevice == null) return false;

            CurrentTouchDevice.Capture(null);
            CurrentTouchDevice = null;

            return true;
        }
    }
}
