/*
 * Tracks whether a topology-change notification has arrived for one device, without storing any
 * topology data. UpdateStatus sets HasReceivedStatus and raises StatusChanged, InvalidateStatus
 * clears the flag, and ValidateStatus counts query attempts, a counter this class only increments.
 */
using DanteFacade.ConMon;
using System;
using System.Diagnostics;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceTopologyChangeHandler : IDeviceStatusHandler, IDisposable
    {
        private readonly RoutingDevice parentDevice;
        private readonly TraceSource traceSource;
        private int statusQueryAttempts = 0;
        private bool hasReceivedStatus = false;

        internal DeviceTopologyChangeHandler(RoutingDevice parentDevice, TraceSource traceSource)
        {
            this.parentDevice = parentDevice;
            this.traceSource = traceSource;
        }

        private RoutingDevice ParentDevice => parentDevice;
        private TraceSource TraceSource => traceSource;

        #region IDeviceStatusHandler
        public int StatusQueryAttempts { get => statusQueryAttempts; private set => statusQueryAttempts = value; }
        public bool HasReceivedStatus { get => hasReceivedStatus; private set => hasReceivedStatus = value; }

        /// <summary>
        /// Raised synchronously on the thread that calls UpdateStatus, with EventArgs.Empty, so
        /// subscribers must read state from the handler itself.
        /// </summary>
        public event EventHandler StatusChanged;
        #endregion

        internal void UpdateStatus()
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("DeviceTopologyChangeHandler UpdateStatus for {0}", (ParentDevice)));
            // The flag is set before the event fires, so subscribers already see HasReceivedStatus
            // as true.
            HasReceivedStatus = true;
            OnStatusChanged();
        }


        protected virtual void OnStatusChanged()
        {
            // The null-conditional call skips raising when nothing is subscribed.
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        #region IStatusHandler

        public void InvalidateStatus()
        {
            HasReceivedStatus = false;
        }

        public void ValidateStatus()
        {
            ++StatusQueryAttempts;
        }
        #endregion

        public void Dispose()
        {
        }
    }
}
