using System;
using System.Diagnostics;
using Win32API = PRIRORA.Utils.NativeInterop.Win32.User32;
using System.Windows;
using System.Windows.Input;
using GUIUtils;
using PRIRORA.Options;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Runs the single-touch action on every touch release and the double-touch action as well when
    /// the same device releases again within the system double-click time.
    /// </summary>
    public class DeriveIfDoubleTouchUpFromTouchUp : ITouchUpActionProvider
    {
        public DeriveIfDoubleTouchUpFromTouchUp(SeverityTraceSource trace)
        {
            _severityTrace = trace;
        }

        protected readonly SeverityTraceSource _severityTrace;

        private TouchDevice _previousTouchDevice = null;
        /// <summary>
        /// Starting at construction time means a first release arriving soon after construction can
        /// still count, but only once a device has been recorded, since a null device never
        /// matches.
        /// </summary>
        private long _timestampOfPreviousTouch = Stopwatch.GetTimestamp();

        public Action ActionToPerformOnSingleTouchUp
        {
            get;
            set;
        }

        public Action ActionToPerformOnDoubleTouchUp
        {
            get;
            set;
        } = () => { PriroraAssert.Assert( false, "InteractionEventTranslator: ActionToPerformOnDoubleTouchUp property was called before being set to a value." ); };

        public DeriveIfDoubleTouchUpFromTouchUp()
        {
            _timestampOfPreviousTouch = Stopwatch.GetTimestamp();
            // The default action asserts, so a double touch before the action is set is reported
            // rather than ignored.
            ActionToPerformOnDoubleTouchUp = () => { PriroraAssert.Assert( false, "InteractionEventTranslator: ActionToPerformOnDoubleTouchUp property was called before being set to a value." ); };
        }

        public void DoubleTouchUpCheck( System.Object sender, TouchEventArgs e )
        {
            // Always perform the single touch action first
            ActionToPerformOnSingleTouchUp?.Invoke();

            // Check if the two touches are from the same touch device
            if ( e.TouchDevice == _previousTouchDevice )
            {
                // Check if the two touches are within the double touch time constant
                if ( Stopwatch.GetTimestamp() - _timestampOfPreviousTouch < (Stopwatch.Frequency * (Int64)Win32API.GetDoubleClickTime() / 1000) )
                {
                    _severityTrace?.TraceEvent( TraceEventType.Information, 0, "AddDoubleClickLogicToTouchUp: Double touch up succesfully read" );
                    // Perform the double touch up action
                    ActionToPerformOnDoubleTouchUp();
                }
            }

            // Record the touch information of the current touch up
            _previousTouchDevice = e.TouchDevice;
            // Recorded after every release, so a third quick release also counts as a double touch
            // with the second.
            _timestampOfPreviousTouch = Stopwatch.GetTimestamp();
        }
    }
}
