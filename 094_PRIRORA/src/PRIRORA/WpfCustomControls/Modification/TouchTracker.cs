using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using Win32API = PRIRORA.Utils.NativeInterop.Win32.User32;
using System.Windows.Interop;

namespace PRIRORA.WpfCustomControls.Modification
{
    /// <summary>
    /// Helping class to track touches and divide them to separated drags or manipulations
    /// </summary>
    public class TouchTracker
    {
        /// <summary>
        /// Reset touch device id constant -1
        /// </summary>
        const int ResetTouchDeviceId = -1;
    
        /// <summary>
        /// Start position delegate, latch touch position.
        /// </summary>
        readonly GetTouchPoint _getTouchPoint;
        /// <summary>
        /// Position recorded when the tracked touch went down; move deltas are measured from it and
        /// it is not advanced on move, so each delta is cumulative from the start of the drag.
        /// </summary>
        Point _lastPosition;

        /// <summary>
        /// Dragging variables
        /// </summary>
        bool _isDragging = false;

        /// <summary>
        /// Timestamp that limits frequency of dragging events
        /// </summary>
        long _dragTimestamp;

        /// <summary>
        /// Double click variables
        /// </summary>
        long _lastClickTimestamp;
        /// <summary>
        /// Id of the single touch device that owns the drag, or ResetTouchDeviceId when no device
        /// owns it.
        /// </summary>
        int _currentTouchDeviceId = ResetTouchDeviceId;

        /// <summary>
        /// Manipulation variables
        /// </summary>
        long _previousManipulationTimestamp;


        /// <summary>
        /// GetTouchPoint delegate used to return position of a touch event.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public delegate TouchPoint GetTouchPoint(TouchEventArgs e);

        /// <summary>
        /// Initializes a new instance of the <see cref="TouchTracker"/> class.
        /// </summary>
        /// <param name="getTouchPoint">The get touch point delegato.</param>
        public TouchTracker(GetTouchPoint getTouchPoint)
        {
            _getTouchPoint = getTouchPoint;
            // All three timestamps start at construction time, so a first tap within the
            // double-click time of construction counts as a double tap, and manipulation moves are
            // refused for one second.
            long currentTime = Stopwatch.GetTimestamp();
            _dragTimestamp = currentTime;
            _lastClickTimestamp = currentTime;
            _previousManipulationTimestamp = currentTime;
        }
        #region Dragging/Double click
        /// <summary>
        /// Determines whether [is currently not dragging device ( mouse or touch) - return true if it is first dragging device].
        /// </summary>
        /// <param name="e">The <see cref="TouchEventArgs"/> instance containing the event data.</param>
        /// <returns>
        ///   <c>true</c> if [is currently not dragging device ( mouse or touch) - return true if it is first dragging device]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCurrentlyNotDraggingDevice(TouchEventArgs e)
        {
            // True when no device owns the drag or when the event comes from the owning device;
            // any other finger gets false.
            return _currentTouchDeviceId == ResetTouchDeviceId || e.TouchDevice.Id == _currentTouchDeviceId;
        }
        /// <summary>
        /// Processes the touch down.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.TouchEventArgs"/> instance containing the event data.</param>
        /// <param name="inputElement">The input element.</param>
        /// <returns></returns>
        public bool ProcessTouchDown(TouchEventArgs e, IInputElement inputElement)
        {
            // A second finger arriving during a drag is swallowed here so it cannot steal the
            // capture.
            if (!IsCurrentlyNotDraggingDevice(e))
            {
                e.Handled = true;
                return false;
            }
            LatchUpTouch(e);
            // Capture is taken only after LatchUpTouch records the device id and position, so the
            // first move already has a start point.
            e.TouchDevice.Capture(inputElement);
            return true;
        }
        /// <summary>
        /// Processes the touch move - return correct delta position.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="delta">The delta position.</param>
        /// <returns>
        /// Return true if touch move should be processed - finger was previously touch down on this element
        /// </returns>
        public bool ProcessTouchMove(TouchEventArgs e, out Vector delta)
        {
            delta = default(Vector);
            // Moves are ignored unless this device started the drag here; marking them handled
            // keeps other fingers from reaching parent handlers.
            if (!IsCurrentlyNotDraggingDevice(e) || !_isDragging)
            {
                e.Handled = true;
                return false;
            }
            long currentTime = Stopwatch.GetTimestamp();
            // drag overflow if the gap between movements is shorter than 50 milliseconds
            if (currentTime - _dragTimestamp < Stopwatch.Frequency * 0.05)
            {
                e.Handled = true;
                return false;
            }
            _dragTimestamp = currentTime;
            Point mp = _getTouchPoint(e).Position;
            // Delta is from the touch-down position, not from the previous move, because
            // _lastPosition is only set on touch down.
            delta = mp - _lastPosition;
            return true;
        }

        /// <summary>
        /// Process touch up event on touch device used for latching.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="withinDoubleClickTime">determines that this tap is tap/double tap</param>
        /// <returns></returns>
        public bool ProcessTouchUp(TouchEventArgs e, out bool withinDoubleClickTime)
        {
            withinDoubleClickTime = false;
            if (!IsCurrentlyNotDraggingDevice(e))
            {
                e.Handled = true;
                return false;
            }
            // The drag ends and the capture is released before the double tap is measured, so a
            // tap on a non-owning device changes neither state.
            LatchDownTouch(e.TouchDevice);
            long currentTimestamp = Stopwatch.GetTimestamp();
            // Gap between this touch up and the previous one; the first ever tap compares against
            // the construction time.
            long currentTime = currentTimestamp - _lastClickTimestamp;
            _lastClickTimestamp = currentTimestamp;

            //time that is allowed to consider that a space between two taps implies a double tap (this device should depend on the platform)
            withinDoubleClickTime = currentTime < Stopwatch.Frequency * Win32API.GetDoubleClickTime() / 1000;

            return true;
        }
        #endregion Dragging/Double click
        #region Manipulation
        /// <summary>
        /// Processes the manipulator touch down.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.TouchEventArgs"/> instance containing the event data.</param>
        /// <param name="manipulator">The manipulator.</param>
        /// <returns></returns>
        public bool ProcessManipulatorTouchDown(TouchEventArgs e, IInputElement manipulator)
        {
            // 2 fingers are needed to manipulate
            if (!LatchUpTouch(e))
            {
                // LatchUpTouch still counted this device, so the count goes up even when the call
                // is refused.
                return false;
            }
            e.TouchDevice.Capture(manipulator);
            return true;
        }

        /// <summary>
        /// Processes the manipulator touch move.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.TouchEventArgs"/> instance containing the event data.</param>
        /// <param name="delta">The delta.</param>
        /// <returns></returns>
        public bool ProcessManipulatorTouchMove(TouchEventArgs e, out Vector delta)
        {
            delta = default(Vector);
            // Moves are refused while two or more fingers are down, and when no drag is active.
            if (_manipulating || !_isDragging)
                return false;
            
            // capture device id is set sooner than values
            if (!IsCurrentlyNotDraggingDevice(e))
                return false;
            long currentTimestamp = Stopwatch.GetTimestamp();
            long freq = Stopwatch.Frequency;
            // Moves are refused for one second after a manipulation ends, so lifting the fingers
            // from a two-finger gesture does not turn into a drag.
            if (currentTimestamp - _previousManipulationTimestamp < freq)
                return false;
            // manipulate overflow if the gap between movements is shorter than 50 milliseconds...
            if (currentTimestamp - _dragTimestamp < freq * 0.05 /*(1000/20)*/ )
                return false;

            // As in ProcessTouchMove, the delta is measured from the touch-down position, not from
            // the previous move.
            delta = _getTouchPoint(e).Position - _lastPosition;
            _dragTimestamp = currentTimestamp;

            return true;
        }

        /// <summary>
        /// Processes the manipulator touch up.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.TouchEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public bool ProcessManipulatorTouchUp(TouchEventArgs e)
        {
            // this remove the first finger... only try manipulating after both fingers are up
            _touchDevicesCount--;
            // The count is clamped at zero so an up without a matching down cannot drive it
            // negative.
            if (_touchDevicesCount < 0) _touchDevicesCount = 0;
            // Dropping back to one finger ends the manipulation and restarts its one-second
            // lockout.
            if (_touchDevicesCount <= 1)
            {
                EndManipulation();
            }
            // Only the owning device, or any device when none owns the drag, releases the drag
            // state.
            if (_currentTouchDeviceId != ResetTouchDeviceId && e.TouchDevice.Id != _currentTouchDeviceId)
            {
                return false;
            }
            LatchDownTouch(e.TouchDevice);

            return true;
        }
        #endregion
        #region Private methods
        /// <summary>
        /// capture touch - set handled, set ids and last point, set IsDragging to true.
        /// </summary>
        /// <param name="e">The <see cref="TouchEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        private bool LatchUpTouch(TouchEventArgs e)
        {
            // Every down is counted, including refused ones; a second concurrent finger switches
            // to manipulation mode.
            _touchDevicesCount++;
            if (_touchDevicesCount > 1)
            {
                _manipulating = true;
            }
            TouchDevice td = e.TouchDevice;
            // A finger other than the owner is counted but does not take over the position or the
            // drag.
            if (_currentTouchDeviceId != ResetTouchDeviceId && td.Id != _currentTouchDeviceId)
            {
                return false;
            }
            _currentTouchDeviceId = td.Id;
            _lastPosition = _getTouchPoint(e).Position;
            _isDragging = true;
            return true;
        }

        /// <summary>
        /// clear handled, clear device id and ReleaseTouchCapture from control. Set IsDragging to false.
        /// </summary>
        /// <param name="td">The td.</param>
        private void LatchDownTouch(TouchDevice td)
        {
            // mouse or other touch device in use...
            _currentTouchDeviceId = ResetTouchDeviceId;
            _isDragging = false;
            // Capture is released on the device passed in, which for the owning device ends its
            // capture on the element.
            td.Capture(null);
        }
        #endregion

        #region Helper variables and methods
        /// <summary>
        /// Ends the manipulation and records the time it ended.
        /// </summary>
        public void EndManipulation()
        {
            // Ending also stamps the time that ProcessManipulatorTouchMove uses for its one-second
            // lockout.
            _manipulating = false;
            _previousManipulationTimestamp = Stopwatch.GetTimestamp();
        }

        bool _manipulating = false;
        int _touchDevicesCount = 0;
        #endregion
    }
}
