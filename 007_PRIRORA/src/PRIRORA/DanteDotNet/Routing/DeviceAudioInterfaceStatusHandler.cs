/*
 * Tracks whether an audio-interface status report has arrived for a device and tells subscribers
 * when one does. UpdateStatus receives each report, traces it at Verbose level, marks status as
 * received and raises StatusChanged, but keeps none of the report's content. InvalidateStatus
 * clears the received flag, and ValidateStatus only increments a query counter without sending
 * anything. Handlers are added and removed through a lock-free compare-exchange loop, so
 * subscription from several threads needs no lock.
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
    public class DeviceAudioInterfaceStatusHandler : IDeviceStatusHandler
    {
        private readonly RoutingDevice parentDevice;
        private readonly TraceSource traceSource;
        /// <summary>
        /// Only ValidateStatus changes this, always by adding one. Nothing here resets it.
        /// </summary>
        private int statusQueryAttempts;
        private bool hasReceivedStatus;
        private EventHandler statusChanged;

        internal DeviceAudioInterfaceStatusHandler(RoutingDevice parentDevice, TraceSource traceSource)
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
                // Builds the combined list from a snapshot and installs it only if the field still
                // holds that snapshot. If another thread swapped in a different list meanwhile,
                // the loop retries with that list, so no concurrent add or remove is lost.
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
                do
                {
                    originalSubscribers = currentSubscribers;
                    // Same retry pattern as add. Removing a handler that is not subscribed leaves
                    // the list as it was.
                    EventHandler newSubscribers = (EventHandler)Delegate.Remove(originalSubscribers, value);
                    currentSubscribers = Interlocked.CompareExchange(ref this.statusChanged, newSubscribers, originalSubscribers);
                } while (currentSubscribers != originalSubscribers);
            }
        }

        internal void UpdateStatus(AudioInterfaceStatus status)
        {
            // Checking the switch first skips the string formatting and the Description call when
            // Verbose tracing is off.
            if (this.traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                this.traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("DeviceAudioInterfaceStatusHandler UpdateStatus for {0}", ParentDevice));
                // Description can give null here, and empty text is traced instead.
                this.traceSource.TraceEvent(TraceEventType.Verbose, 0, status.Description() ?? string.Empty);
            }

            // The flag is set before the event, so handlers already see HasReceivedStatus as true.
            this.HasReceivedStatus = true;
            this.OnStatusChanged();
        }

        protected virtual void OnStatusChanged()
        {
            // The field is read once. With no subscribers it is null and nothing is raised.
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
        /// Holds nothing to release. This exists only to satisfy the interface.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
