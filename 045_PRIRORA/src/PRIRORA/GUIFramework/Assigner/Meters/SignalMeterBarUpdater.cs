using System;
using System.Diagnostics;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.Severity;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Provides the logic for driving a given signal level meter bar.
    /// Does not concern itself with the actual rendering, it simply calculates
    /// and forwards the result to an IHandlesMeterBarUpdates handler
    /// </summary>
    public class SignalMeterBarUpdater
    {
        /// <summary>
        /// Positions are whole pixels, so a change of 0.1 or less means the bar has not moved a
        /// pixel.
        /// </summary>
        private const double MinimumUpdateValueDelta = 0.1;

        #region Meter calibration constant

        /// <summary>
        /// The signal meter calibration level this signal Meter is initialized to.
        /// </summary>
        public const double InitDisplayDbVal = -61.0;

        #endregion

        #region Data members
        private static readonly SeverityTraceSource theSTrace = new SeverityTraceSource("SignalMeterBarUpdater");

        /// <summary>
        /// Provides the source display level
        /// </summary>
        private readonly MeteredSignalLevel signalLevel = new MeteredSignalLevel(InitDisplayDbVal);

        /// <summary>
        /// The timestamp of the last update sent to the display.
        /// </summary>
        private long myInitTime;

        /// <summary>
        /// Whether to display Lazy updates.
        /// </summary>
        private bool myLazyUpdate;

        /// <summary>
        /// Counts the number of lazy updates attempted.
        /// </summary>
        private int myLazyUpdateCounter;

        /// <summary>
        /// Whether an update is forced.
        /// </summary>
        private bool myLazyForceUpdateCounter;

        /// <summary>
        /// The number of stopwatch ticks after which a pending update is forced.
        /// </summary>
        private static double ForceUpdateTicks => Stopwatch.Frequency * ForceUpdateTimeoutSeconds;

        /// <summary>
        /// The timeout period to force an update regardless of lazy updates.
        /// </summary>
        private const double ForceUpdateTimeoutSeconds = 0.2;

        /// <summary>
        /// The render destination for signal meter updates. Can be null - for PeakHold-only operation.
        /// </summary>
        private IHandlesMeterBarUpdates myMeterBarUpdateHandler;

        /// <summary>
        /// The previous signal fill proportion.
        /// </summary>
        private double myPreviousLevel;

        /// <summary>
        /// Whether to display the peak meter.
        /// </summary>
        private bool myDisplayPeak = true;

        /// <summary>
        /// The destination for peak hold updates.
        /// </summary>
        private IHandlesMeterPeakHoldUpdates myPeakHoldUpdateHandler;

        /// <summary>
        /// The previous signal bar position.
        /// </summary>
        private double myPreviousPosition;

        /// <summary>
        /// The previous peak hold position.
        /// </summary>
        private double myPreviousPeakPosition;

        /// <summary>
        /// The exposed handler for overload updates
        /// </summary>
        private IHandlesMeterOverloadUpdates myOverloadUpdateHandler;

        /// <summary>
        /// The previously stored overload value
        /// </summary>
        private bool myPreviousOverloadState;

        /// <summary>
        /// Whether to display the overload meter.
        /// </summary>
        private bool myDisplayOverload = true;

        /// <summary>
        /// Zero until dimensions are set, so every position computes to 0 and the peak to the
        /// minimum of 1.
        /// </summary>
        private double myMaxSignalDisplayHeight = 0.0;

        #endregion Data members

        public SignalMeterBarUpdater(MeterDisplayType type)
        {
            signalLevel.SetMeterDisplayType(type);
        }

        public void SetMeterBarUpdateHandler(IHandlesMeterBarUpdates handler)
        {
            myMeterBarUpdateHandler = handler;
        }

        public void SetPeakHoldUpdateHandler(IHandlesMeterPeakHoldUpdates handler)
        {
            myPeakHoldUpdateHandler = handler;
        }

        public void SetOverloadUpdateHandler(IHandlesMeterOverloadUpdates handler)
        {
            myOverloadUpdateHandler = handler;
        }

        #region For updating the meter display
        /// <summary>
        /// Whether the display should be updated
        /// </summary>
        private bool IsUpdatePending
        {
            get
            {
                // An update goes out when one is forced, or when lazy updates are held back and
                // 0.2 s of stopwatch ticks have passed since the last one sent.
                return myLazyForceUpdateCounter || (myLazyUpdateCounter > 0 && TimeoutComplete > ForceUpdateTicks);
            }
        }

        /// <summary>
        /// The time that's passed since the last update
        /// </summary>
        private double TimeoutComplete => Stopwatch.GetTimestamp() - myInitTime;
        #endregion For updating the meter display

        /// <summary>
        /// Sets whether the peak hold should be displayed
        /// </summary>
        public void SetDisplayPeak(bool displayPeak)
        {
            myDisplayPeak = displayPeak;
        }

        /// <summary>
        /// Sets whether overload should be displayed
        /// </summary>
        /// <param name="displayOverload"></param>
        public void SetDisplayOverload(bool displayOverload)
        {
            myDisplayOverload = displayOverload;
        }

        /// <summary>
        /// The maximum height in pixels of the signal bar
        /// </summary>
        private double MaxSignalDisplayHeight
        {
            get { return myMaxSignalDisplayHeight; }
            set { myMaxSignalDisplayHeight = value; }
        }

        public void SetMaxSignalDisplayHeight(double maxDisplayHeight)
        {
            MaxSignalDisplayHeight = maxDisplayHeight;
            UpdateAll();
        }

        #region Metering Related Methods

        /// <summary>
        /// Sets the meter selection properties displayed by this SimpleMeterBar instance
        /// </summary>
        /// <param name="meterBarInfo">The selected set of meter bar info properties</param>
        public void SetMeterBarInfo(MeterFormatConverter.SingleMeterBarInfo meterBarInfo)
        {
            try
            {
                signalLevel.MeterInfo = meterBarInfo;

                if (signalLevel.MeterInfo == null)
                {
                    return;
                }

                ReinitialiseMeter();
            }
            catch (Exception e)
            {
                string errorMessage = string.Concat("SetMeterBarInfo threw ", e);
                theSTrace.TraceEvent(TraceEventType.Error, 0, errorMessage);
                throw;
            }
        }

        public void SetMeterDisplayType(MeterDisplayType meterDisplayType)
        {
            this.signalLevel.SetMeterDisplayType(meterDisplayType);
            UpdateAll();
        }
        #endregion Metering Related Methods

        #region Meter refreshing and updating

        public void ReinitialiseMeter()
        {
            // Zeroing the timestamp makes the elapsed time huge, so any held-back lazy update is
            // sent on the next pass.
            myInitTime = 0;
            signalLevel.Reset();
            UpdateAll();
        }

        public void RefreshAndUpdate()
        {
            signalLevel.Refresh();
            UpdateAll();
        }

        public void SetLazyUpdate(bool newState) => myLazyUpdate = newState;

        private void UpdateAll()
        {
            // Order matters only in that each notification keeps its own previous value; they do
            // not depend on each other.
            SendSignalNotification();
            SendOverloadNotification();
            SendPeakHoldNotification();
        }

        /// <summary>
        /// A method that decides whether a signal monitor update is required on the user interface.
        /// </summary>
        private void SendSignalNotification()
        {
            // get the percentage
            var oldPercent = myPreviousLevel;
            myPreviousLevel = this.signalLevel.SignalMeterFillProportion;

            // Ceiling updated to reduce movement at low signal levels 
            var delta = CalculateSignalPosition(myPreviousLevel);
            // if different, store, recalculate and refresh, plus force update 
            if (System.Math.Abs(delta - myPreviousPosition) > MinimumUpdateValueDelta)
            {
                myPreviousPosition = delta;
                // lazy updating
                if (myLazyUpdate)
                {
                    // In lazy mode, up to five moves of at most 5% fill each are held back; a
                    // bigger jump or the sixth move forces an update at once.
                    if (myLazyUpdateCounter <= 4 && Math.Abs(oldPercent - myPreviousLevel) <= 0.05)
                    {
                        // do nothing
                    }
                    else
                    {
                        myLazyUpdateCounter = 0;
                        myLazyForceUpdateCounter = true;
                    }

                    // The count goes up even after a forced update; it is cleared again only when
                    // the update is actually sent.
                    ++myLazyUpdateCounter;
                }
                else
                {
                    myLazyForceUpdateCounter = true;
                }
            }
            if (IsUpdatePending)
            {
                // A null handler means peak hold only operation; the timing state is still reset
                // as though an update were sent.
                myMeterBarUpdateHandler?.UpdateMeterBarLevel(myPreviousPosition);

                myInitTime = Stopwatch.GetTimestamp();
                myLazyUpdateCounter = 0;
                myLazyForceUpdateCounter = false;
            }
        }

        private double CalculateSignalPosition(double n)
        {
            var level = n * MaxSignalDisplayHeight;

            // The bar is limited to one pixel below full height; e.g. height 100 and proportion
            // 1.0 gives 99.
            if(level > MaxSignalDisplayHeight -1)
                level = MaxSignalDisplayHeight -1;

            if (level < 0)
                level = 0;

            // round up
            return Math.Ceiling(level);
        }

        /// <summary>
        /// A method that decides whether a peak hold update is required on the user interface.
        /// </summary>
        private void SendPeakHoldNotification()
        {
            if (!myDisplayPeak)
            {
                return;
            }

            // Peak positions are not capped at the top, and are held at least at 1 so the line
            // stays visible at silence.
            double peakPosition = Math.Ceiling((this.signalLevel.PeakMeterFillProportion * MaxSignalDisplayHeight));
            if (peakPosition < 1)
            {
                peakPosition = 1;
            }

            // The handler is called only when the peak moves by a pixel, but the new position is
            // stored either way.
            if (Math.Abs(peakPosition - myPreviousPeakPosition) > MinimumUpdateValueDelta)
            {
                myPeakHoldUpdateHandler?.UpdatePeakHoldLevel(peakPosition);
                myPreviousPeakPosition = peakPosition;
            }
        }

        /// <summary>
        /// A method that decides whether an overload update is required on the user interface
        /// </summary>
        private void SendOverloadNotification()
        {
            // With overload display off, the state is reported as false, which clears an indicator
            // that is already showing.
            bool currentOverload = this.signalLevel.IsOverloaded && myDisplayOverload;
            if (myPreviousOverloadState == currentOverload)
            {
                return; // no need to update
            }

            myPreviousOverloadState = currentOverload;
            // update overload
            myOverloadUpdateHandler?.UpdateOverloadState(currentOverload);
        }
        #endregion Meter refreshing and updating

    }
}
