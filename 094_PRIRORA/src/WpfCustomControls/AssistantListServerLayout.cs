using PRIRORA.WpfCustomControls.Modification;
using System;
using System.Windows;
using System.Windows.Input;
namespace WpfCustomControls
{
    /// <summary>
    /// Touch drag handler: it follows one touch device at a time, ignores jitter and scales up
    /// large moves.
    /// </summary>
    internal sealed class AssistantListServerLayout<T>
        : SolutionAttributeServerLayout<T> where T : UIElement, IDraggable
    {
        #region Member variables

        private TouchPoint _lastTouchPoint;

        private TouchDevice _currentTouchDevice;


        /// <summary>
        /// The threshold for large moves and their scale, in device-independent units.
        /// </summary>
        private const double _largeMoveThreshold = 40;

        private const double _largeMoveScale = 10;

        /// <summary>
        /// Moves under 6 units on both axes are ignored; the same value also divides the applied
        /// drag.
        /// </summary>
        private const double _smallMoveThreshold = 6;
        #endregion


        /// <summary>
        /// Declares an instance of the AssistantListServerLayout class for the specified element.
        /// </summary>
        public AssistantListServerLayout(T target) : base(target)
        {
        }


        /// <summary>
        /// Gets or sets the last known location of the touch.
        /// </summary>
        private TouchPoint LastTouchPoint
        {
            get { return _lastTouchPoint; }
            set { _lastTouchPoint = value; }
        }


        /// <summary>
        /// Gets or sets the touch devie that is currently manipulating the element.
        /// </summary>
        private TouchDevice CurrentTouchDevice
        {
            get { return _currentTouchDevice; }
            set { _currentTouchDevice = value; }
        }


        /// <summary>
        /// Gets a value indicating whether a touch move should be applied as a drag.
        /// </summary>
        public bool AttachNode(TouchEventArgs e) => CurrentTouchDevice != null 
            && CurrentTouchDevice.Id == e.TouchDevice.Id
            && DisableWindow >= GenerateDockingPane;


        /// <summary>
        /// Captures the touch device and starts dragging.
        /// </summary>
        public bool InsertSymbol(TouchDevice touchDevice)
        {
            // Only one touch device may drag at a time.
            if (CurrentTouchDevice != null) return false;

            LastTouchPoint = touchDevice.GetTouchPoint(Target);

            if (!touchDevice.Capture(Target)) return false;

            // The device is stored only after capture succeeds, so a failed capture leaves no drag
            // in progress.
            CurrentTouchDevice = touchDevice;

            Target.Focus();

            return true;
        }


        /// <summary>
        /// Applies the touch movement since the last touch point as a drag.
        /// </summary>
        public bool CheckMenuItem()
        {
            if (CurrentTouchDevice == null) return false;

            TouchPoint TouchPoint = CurrentTouchDevice.GetTouchPoint(Target);
            Vector     delta      = TouchPoint.Position-LastTouchPoint.Position;

            // A small move keeps the old LastTouchPoint, so many small moves add up until one
            // passes the threshold.
            if (Math.Abs(delta.X) < _smallMoveThreshold
             && Math.Abs(delta.Y) < _smallMoveThreshold) return false;

            LastTouchPoint = TouchPoint;
            // The throttle is reset only when a move is actually applied.
            SortReference();


            double drag         = delta.X-delta.Y;
            double dragAbs      = Math.Abs(drag);
            double maxDeltaDrag = 1;


            if (dragAbs > _largeMoveThreshold)
            {
                // Beyond 40 the multiplier grows by 1 for every 10 units; for example a drag of 60
                // gives 1 + 20/10 = 3.
                maxDeltaDrag += (dragAbs-_largeMoveThreshold)/_largeMoveScale;
            }


            // For example a drag of 60 applies 3 * 60 / 6 = 30; a drag of 12 applies 12 / 6 = 2.
            Target.ApplyDrag(maxDeltaDrag*drag/_smallMoveThreshold);
            return true;
        }


        /// <summary>
        /// Releases the touch capture and stops dragging.
        /// </summary>
        public bool NavigateDialog()
        {
            if (CurrentTouchDevice == null) return false;

            CurrentTouchDevice.Capture(null);
            // Clearing the device allows a new touch to start a drag.
            CurrentTouchDevice = null;

            return true;
        }
    }
}
