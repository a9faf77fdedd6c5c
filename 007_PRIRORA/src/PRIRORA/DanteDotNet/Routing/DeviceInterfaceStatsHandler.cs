/*
 * Tracks whether an interface statistics report has arrived for a device and notifies subscribers
 * each time one does. UpdateStatus takes each IfStatsStatus, traces it at Verbose level, sets the
 * received flag and raises StatusChanged, keeping none of the report. InvalidateStatus drops the
 * flag again. ValidateStatus merely counts query attempts and sends no query. The event's add and
 * remove use a compare-exchange retry loop instead of a lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Threading;
using DanteFacade.ConMon;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceInterfaceStatsHandler : IDeviceStatusHandler
    {
        private readonly RoutingDevice parentDevice;
        private readonly TraceSource traceSource;
        /// <summary>
        /// Raised by one on each ValidateStatus call and never lowered here.
        /// </summary>
        private int statusQueryAttempts;
        private bool hasReceivedStatus;
        private EventHandler statusChanged;

        internal DeviceInterfaceStatsHandler(RoutingDevice parentDevice, TraceSource traceSource)
        {
            this.parentDevice = parentDevice;
            this.traceSource = traceSource;
        }

        RoutingDevice ParentDevice
        {
            get
            {
                return this.parentDevice;
            }
        }

        TraceSource TraceSource
        {
            get
            {
                return this.traceSource;
            }
        }

        public int StatusQueryAttempts
        {
            get
            {
                return this.statusQueryAttempts;
            }
            private set
            {
                this.statusQueryAttempts = value;
            }
        }

        public bool HasReceivedStatus
        {
            get
            {
                return this.hasReceivedStatus;
            }
            private set
            {
                this.hasReceivedStatus = value;
            }
        }

        public event EventHandler StatusChanged
        {
            add
            {
                EventHandler currentSubscribers = this.statusChanged;
                EventHandler originalSubscribers;
                // Combines against a snapshot and commits only when the field still equals that
                // snapshot. Otherwise it retries on the newer list, so a racing subscription is
                // not overwritten.
                do
                {
                    originalSubscribers = currentSubscribers;
                    EventHandler newSubscribers = (EventHandler)Delegate.Combine(originalSubscribers, value);
                    currentSubscribers = Interlocked.CompareExchange(ref this.statusChanged, newSubscribers, originalSubscribers);
                } while (currentSubscribers != originalSubscribers);
            }
            remove
            {
                EventHandler currentSubscribers = this.statusChanged;
                EventHandler originalSubscribers;
                // Mirrors add. A handler that was never subscribed leaves the list unchanged.
                do
                {
                    originalSubscribers = currentSubscribers;
                    EventHandler newSubscribers = (EventHandler)Delegate.Remove(originalSubscribers, value);
                    currentSubscribers = Interlocked.CompareExchange(ref this.statusChanged, newSubscribers, originalSubscribers);
                } while (currentSubscribers != originalSubscribers);
            }
        }

        internal void UpdateStatus(IfStatsStatus status)
        {
            // Avoids formatting the messages and calling Description when Verbose tracing is
            // disabled.
            if (this.traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                this.traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("DeviceInterfaceStatsHandler UpdateStatus for {0}", ParentDevice));
                // A null description is traced as empty text.
                this.traceSource.TraceEvent(TraceEventType.Verbose, 0, status.Description() ?? string.Empty);
            }

            // Set ahead of the event so handlers observe the received flag already true.
            this.HasReceivedStatus = true;
            this.OnStatusChanged();
        }

        protected virtual void OnStatusChanged()
        {
            // Reads the field once. It does nothing when no handler is subscribed.
            this.statusChanged?.Invoke(this, EventArgs.Empty);
        }

        public void InvalidateStatus()
        {
            this.HasReceivedStatus = false;
        }

        public void ValidateStatus()
        {
            ++this.StatusQueryAttempts;
        }

        #region IDisposable Members

        /// <summary>
        /// Nothing is held that needs releasing.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
