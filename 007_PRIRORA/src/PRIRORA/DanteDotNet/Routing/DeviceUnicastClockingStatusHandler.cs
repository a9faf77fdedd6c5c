/*
 * Records that a unicast clocking status update arrived for one device; the status object is only
 * written to the trace at Verbose level and is not stored. UpdateStatus sets HasReceivedStatus and
 * raises StatusChanged, InvalidateStatus clears the flag, and ValidateStatus increments the
 * attempt counter.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// Allows monitoring of unicast clocking status from a device.
    /// </summary>
    public class DeviceUnicastClockingStatusHandler : IDeviceStatusHandler, IDisposable
    {
        private readonly RoutingDevice parentDevice;
        private readonly TraceSource traceSource;

        #region Construction
        internal DeviceUnicastClockingStatusHandler(RoutingDevice parentDevice, TraceSource traceSource)
        {
            this.parentDevice = parentDevice;
            this.traceSource = traceSource;
        }
        #endregion

        #region Properties

        private RoutingDevice ParentDevice => parentDevice;
        private TraceSource TraceSource => traceSource;

        #endregion

        #region IDeviceStatusHandler

        /// <summary>
        /// Attempts that have been made to acquire Status from a specific device
        /// </summary>
        private int statusQueryAttempts = 0;
        public int StatusQueryAttempts
        {
            get => statusQueryAttempts;
            private set => statusQueryAttempts = value;
        }

        /// <summary>
        /// Status has been received
        /// </summary>
        private bool hasReceivedStatus = false;
        public bool HasReceivedStatus
        {
            get => hasReceivedStatus;
            private set => hasReceivedStatus = value;
        }

        public event EventHandler StatusChanged;

        #endregion

        /// <summary>
        /// Called by the DevicesStatusUpdateHandler to record the unicast clocking status from this update
        /// </summary>
        /// <param name="unicastClockingStatus"></param>
        internal void UpdateStatus(UnicastClockingStatus unicastClockingStatus)
        {
            // Checking the switch first avoids formatting the message and calling Description()
            // when Verbose tracing is off.
            if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("DeviceUnicastClockingStatusHandler UpdateStatus for {0}", (ParentDevice)));
                // The "?? """ substitutes empty text when Description returns null, so an empty
                // trace line is written instead.
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, unicastClockingStatus.Description() ?? "");
            }
            // The flag is set before the event is raised, so handlers observe HasReceivedStatus as
            // true.
            HasReceivedStatus = true;
            OnStatusChanged();
        }

        protected virtual void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        #region IStatusHandler

        public void InvalidateStatus()
        {
            // Only the flag is cleared; StatusQueryAttempts keeps its count.
            HasReceivedStatus = false;
        }

        public void ValidateStatus()
        {
            // Nothing in this class resets this counter, so it grows with each call.
            ++StatusQueryAttempts;
        }

        #endregion

        public void Dispose()
        {
        }
    }
}
