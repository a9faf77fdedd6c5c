using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <summary>
    /// TouchDraggingSink handles dragging
    /// it's derived from SinkCore 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal sealed class TouchDraggingSink<T> : SinkCore<T> 
        where T : UIElement, IDraggable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="target">The child.</param>
        public TouchDraggingSink(T target) : base(target) { }
        
        /// <summary>
        /// Holds last touch position to measure distance between current and the last one
        /// </summary>
        private TouchPoint _lastTouchPoint;
        private const double AccelerationThreshold = 40d;  //drag threshold for acceleration
        private const double AccelerationDivisor = 10d;  //accelerations
        private const double MinDragDistance = 6d;    // min drag distance       
        
        /// <summary>
        /// Gets or sets the last position.
        /// </summary>
        /// <value>
        /// The last position (usually last mouse position.
        /// </value>
        private TouchPoint LastTouchPoint
        {
            get { return _lastTouchPoint; }
            set { _lastTouchPoint = value; }
        }

        /// <summary>
        /// CapturingTouchDevice is TouchDevice that is capturing the control
        /// </summary>
        private TouchDevice _currentTouchDevice;

        /// <summary>
        /// Gets or sets the current touch device.
        /// </summary>
        /// <value>
        /// The current touch device.
        /// </value>
        private TouchDevice CurrentTouchDevice
        {
            get { return _currentTouchDevice; }
            set { _currentTouchDevice = value; }
        }

        /// <summary>
        /// Runs the dragging sinking.
        /// </summary>
        /// <param name="e">The instance containing the event data.</param>
        /// <returns>
        /// return true if drag sink is to be put run
        /// </returns>
        public bool ShouldSink(TouchEventArgs e)
        {
            // Only the device that started the drag may sink, and no more often than SinkInterval.
            return CurrentTouchDevice != null && CurrentTouchDevice.Id == e.TouchDevice.Id && IntervalSinceLastUpdate >= SinkInterval;
        }

        /// <summary>
        /// Records the drag start point
        /// </summary>
        /// <returns>
        /// true if the drag start point has successfully captured
        /// </returns>
        public bool StartDrag(TouchDevice touchDevice)
        {
            // Only one touch device may drive a drag at a time; other fingers are refused until
            // EndDrag.
            if (CurrentTouchDevice != null)
            {
                return false;
            }
            LastTouchPoint = touchDevice.GetTouchPoint(Target);
            // The device is recorded only after the capture succeeds, so a failed capture leaves
            // the sink idle.
            if (!touchDevice.Capture(Target))
            {
                return false;
            }
            CurrentTouchDevice = touchDevice;
            T mainWindow = Target;
            mainWindow.Focus();
            return true;
        }

        /// <summary>
        /// Calculates the drag delta and calls the drag event
        /// </summary>        
        /// <returns>
        /// true if the drag has been applied
        /// </returns>
        public bool Drag()
        {
            if (CurrentTouchDevice == null)
            {
                return false;
            }
            TouchPoint value = CurrentTouchDevice.GetTouchPoint(Target);
            Vector delta = value.Position - LastTouchPoint.Position;
            // A move shorter than 6 px on both axes is ignored and the reference point kept, so
            // small jitter builds up until it crosses the threshold.
            if (Math.Abs(delta.X) < MinDragDistance && Math.Abs(delta.Y) < MinDragDistance)
            {
                return false;
            }
            LastTouchPoint = value;
            ResetLastUpdate();
            double dd = delta.X - delta.Y;
            double pp = Math.Abs(dd);
            double kf = 1;
            // Past 40 px the gain grows linearly. Example: dd = 60 gives kf = 1 + 20/10 = 3, so
            // ApplyDrag gets 3*60/6 = 30; below the threshold dd = 30 gives 5.
            if (pp > AccelerationThreshold)
            {
                kf = kf + (pp - AccelerationThreshold) / AccelerationDivisor;
            }
            T dragTarget = Target;
            dragTarget.ApplyDrag(kf * dd / MinDragDistance);
            return true;
        }
        
        /// <summary>
        /// Releases the touch capture
        /// </summary>
        /// <returns>
        /// true if the touch has captured (i.e. releasing it makes sense)
        /// </returns>
        public bool EndDrag()
        {
            if (CurrentTouchDevice == null)
            {
                return false;
            }
            // Capture is released before the device is forgotten so the element does not keep the
            // device captured.
            CurrentTouchDevice.Capture(null);
            CurrentTouchDevice = null;
            return true;
        }
    }
}
