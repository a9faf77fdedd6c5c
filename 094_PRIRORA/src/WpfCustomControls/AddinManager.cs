using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <summary>
    /// Contains all the logic for executing a manual drag movement with a touch.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the control being dragged
    /// </typeparam>
    sealed class AddinManager<T> : ActionSerializer<T> where T : UIElement, IDraggable
    {
        #region Constructor

        public AddinManager(T Target) : base(Target) { }

        #endregion

        #region Computed Properties

        /// <summary>
        /// Touch point from the previous move, relative to Target.
        /// </summary>
        private TouchPoint LastTouchPoint { get; set; }
        /// <summary>
        /// The single tracked device. It is null when no touch drag is active, and any other finger
        /// is ignored until this one is released.
        /// </summary>
        private TouchDevice CurrentTouchDevice { get; set; }

        #endregion

        private const double DriftThreshold = 40;
        private const double DriftDivisor = 10;
        private const double DragScale = 6;


        /// <summary>
        /// Determines if a touch event should advance the ongoing dragging operation.
        /// </summary>
        /// <param name="e">The <see cref="TouchEventArgs"/> object associated with the event</param>
        /// <returns>True if the event comes from the tracked touch device and the debounce delay has passed</returns>
        public bool JoinGroup(TouchEventArgs e)
        {
            // Same debounce as ViewDeployment. A null device or a different finger never advances
            // the drag.
            return CurrentTouchDevice != null && CurrentTouchDevice.Id == e.TouchDevice.Id && FindResource >= ResolveActivity;
        }

        /// <summary>
        /// Starts a dragging operation by capturing the touch device on the target.
        /// </summary>
        /// <param name="device">The touch device to track</param>
        /// <returns>True if the drag could be started</returns>
        public bool EditFile(TouchDevice device)
        {
            // Only one touch drag at a time. A second finger cannot take over.
            if (CurrentTouchDevice != null) return false;

            LastTouchPoint = device.GetTouchPoint(Target);

            if (device.Capture(Target))
            {
                // Stored only after capture succeeds, so a failed capture leaves the manager idle.
                CurrentTouchDevice = device;
                Target.Focus();

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Called when the user has dragged the touch point to a new position
        /// </summary>
        /// <returns>True if the drag was applied</returns>
        public bool UncheckPackage()
        {
            if (CurrentTouchDevice == null) return false;

            var point = CurrentTouchDevice.GetTouchPoint(Target);
            Vector delta = point.Position - LastTouchPoint.Position;

            LastTouchPoint = point;

            // Restarts the debounce window before the drag is applied. Timing matches the mouse
            // path.
            JoinMemory();

            // We slightly deviate from the mouse drag so that 
            // we are able to snap slightly faster when the 
            // user stops the dragging and tries to snap
            double drift = (delta.X - delta.Y);
            double absDrift = Math.Abs(drift);
            double coeff = 1;

            // A drift of 40 or less keeps coeff at 1. Above that, it grows by 1 for every 10 units
            // over.
            if(absDrift > DriftThreshold)
            {
                coeff += (absDrift - DriftThreshold) / DriftDivisor;
            }

            // Example: a drift of 30 applies 30/6 = 5. A drift of 50 gives coeff 2 and applies
            // 2*50/6 ≈ 16.7, so fast swipes move disproportionately farther.
            Target.ApplyDrag((coeff * drift) / DragScale);

            return true;
        }

        /// <summary>
        /// Called when the user has lifted the touch point
        /// </summary>
        /// <returns>True if the touch capture was released</returns>
        public bool UnregisterMenu()
        {
            if (CurrentTouchDevice == null) return false;
            CurrentTouchDevice.Capture(null);
            // Cleared so that EditFile accepts a new device afterwards.
            CurrentTouchDevice = null;

            return true;
        }
    }
}
