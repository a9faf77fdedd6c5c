/*
 * Touch counterpart of the mouse drag helper: one touch device at a time is captured on the
 * target, and its movement is turned into ApplyDrag calls. Small moves are scaled down, and large
 * per-event moves are amplified so that fast swipes cover more range. ExitPackage starts the drag,
 * InsertControl applies moves, FormatStream ends it, and ListMemory filters events to the captured
 * device and the base interval.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    internal sealed class TemplateEditorViewOptions<T> : IconInvokerViewOptions<T> where T : UIElement, IDraggable
    {
        /// <summary>
        /// Per-event movements (X minus Y, in DIPs) larger than this are amplified.
        /// </summary>
        private const double accelerationThreshold = 40.0;
        private const double accelerationDivisor = 10;
        /// <summary>
        /// Divides every touch delta, making touch less sensitive than a 1:1 mapping.
        /// </summary>
        private const double touchSensitivityDivisor = 6;

        public TemplateEditorViewOptions(T target) : base(target)
        {
        }

        private TouchPoint LastTouchPoint { get; set; }
        private TouchDevice CurrentTouchDevice { get; set; }

        public bool ListMemory(TouchEventArgs e)
        {
            // Events from other touch devices are ignored, and the same 0.02 s throttle as
            // InsertEmulator applies.
            return CurrentTouchDevice != null && CurrentTouchDevice.Id == e.TouchDevice.Id &&
                UpdateStub >= IconInvokerViewOptions<T>.ReplacePage;
        }

        public bool ExitPackage(TouchDevice touchDevice)
        {
            if (CurrentTouchDevice != null)
            {
                return false;
            }

            // The start point is taken before capture and is left unused if capture fails, since
            // CurrentTouchDevice stays null.
            LastTouchPoint = touchDevice.GetTouchPoint(Target);
            if (!touchDevice.Capture(Target))
            {
                return false;
            }

            CurrentTouchDevice = touchDevice;
            this.Target.Focus();

            return true;
        }

        public bool InsertControl()
        {

            if (CurrentTouchDevice == null)
            {
                return false;
            }
            TouchPoint touchPoint = CurrentTouchDevice.GetTouchPoint(Target);
            Vector point = touchPoint.Position - LastTouchPoint.Position;
            LastTouchPoint = touchPoint;
            // The timestamp is restarted as soon as a move is accepted, before the drag value is
            // computed.
            CopyCondition();
            double delta = point.X - point.Y;
            double absoluteDelta = Math.Abs(delta);
            double acceleration = 1;
            // For example, a delta of 60 gives an acceleration of 1 + 20/10 = 3 and an applied
            // value of 3·60/6 = 30. A delta of 12 stays at 1 and applies 2.
            if (absoluteDelta > accelerationThreshold)
            {
                acceleration += (absoluteDelta - accelerationThreshold) / accelerationDivisor;
            }
            Target.ApplyDrag(acceleration * delta / touchSensitivityDivisor);
            return true;
        }

        public bool FormatStream()
        {
            if (CurrentTouchDevice == null)
            {
                return false;
            }

            // Releasing capture and clearing the device lets ExitPackage accept a new touch.
            CurrentTouchDevice.Capture(null);
            CurrentTouchDevice = null;

            return true;
        }
    }
}
