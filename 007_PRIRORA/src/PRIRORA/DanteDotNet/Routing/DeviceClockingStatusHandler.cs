/*
 * Keeps the most recent ClockingStatus reported for a device and uses it to decide whether a
 * clocking change request needs sending. The TimeoutRetryDeviceStatusHandler base drives the
 * ResetStatus and RequestStatusUpdate overrides, and replies come back through UpdateStatus.
 * UpdateStatus stores the report, raising a change only when it differs from the stored one, then
 * signals receipt to the base. If the preferred-master value changed, it also hands the old status
 * to the parent device. The request methods compare the wanted value with the stored status and
 * send a control message only when they differ.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using DanteFacade.ConMon;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceClockingStatusHandler : TimeoutRetryDeviceStatusHandler
    {
        private readonly RoutingDevice parentDevice;
        private ClockingStatus latestStatus;

        internal DeviceClockingStatusHandler(RoutingDevice parentDevice, TraceSource traceSource)
            : base(traceSource)
        {
            this.parentDevice = parentDevice;
        }

        RoutingDevice ParentDevice
        {
            get
            {
                return this.parentDevice;
            }
        }

        public ClockingStatus LatestStatus
        {
            get
            {
                return this.latestStatus;
            }
            private set
            {
                // Reference equality covers both-null and the same object, and Equals covers equal
                // copies, so repeating a report raises nothing. Going from a status to null still
                // raises.
                if (value == this.latestStatus || (value != null && value.Equals(this.latestStatus)))
                {
                    return;
                }

                this.latestStatus = value;
                this.OnStatusChanged();
            }
        }

        public ClockStatusChangeRequestResult RequestClockingControlSetPreferredMaster(bool preferredMaster)
        {
            var clockingStatus = this.LatestStatus;
            // Before any report arrives, or after ResetStatus, nothing is sent.
            if (clockingStatus == null)
            {
                return ClockStatusChangeRequestResult.StateUnestablished;
            }

            // Stored 1 with preferredMaster true gives NoChange. A stored value other than 0 or 1
            // throws ArgumentException from PreferredMasterAsBool.
            if (PreferredMasterAsBool(clockingStatus.PreferredMaster) == preferredMaster)
            {
                return ClockStatusChangeRequestResult.NoChange;
            }

            this.TraceSource.TraceEvent(TraceEventType.Information, 0, "Sending request to set clocking status preferred master of {0} to {1}.", this.ParentDevice, preferredMaster);
            // Ok means only that the parent sent the message. LatestStatus is untouched until the
            // device's next report reaches UpdateStatus.
            if (!this.ParentDevice.SendConMonControlMessage(() => new ClockingStatusControlMessageFactory().BuildPreferredMasterControlMessage(this.ParentDevice.SamplingClockDeviceName, preferredMaster), "RequestClockingControlSetPreferredMaster"))
            {
                return ClockStatusChangeRequestResult.CommsFailed;
            }
            else
            {
                return ClockStatusChangeRequestResult.Ok;
            }
        }

        public ClockStatusChangeRequestResult RequestClockingControlSetSyncExternal(bool syncExternal)
        {
            var clockingStatus = this.LatestStatus;
            if (clockingStatus == null)
            {
                return ClockStatusChangeRequestResult.StateUnestablished;
            }

            // Any nonzero clock source counts as external. For example, stored 2 with syncExternal
            // true gives NoChange.
            if (ClockSourceAsBool(clockingStatus.ClockSource) == syncExternal)
            {
                return ClockStatusChangeRequestResult.NoChange;
            }

            this.TraceSource.TraceEvent(TraceEventType.Information, 0, "Sending request to set ext sync of {0} to {1}.", this.ParentDevice, syncExternal);
            if (!this.ParentDevice.SendConMonControlMessage(() => new ClockingStatusControlMessageFactory().BuildSyncExternalControlMessage(this.ParentDevice.SamplingClockDeviceName, syncExternal), "RequestClockingControlSetSyncExternal"))
            {
                return ClockStatusChangeRequestResult.CommsFailed;
            }
            else
            {
                return ClockStatusChangeRequestResult.Ok;
            }
        }

        /// <summary>
        /// Set the internal members to reflect the supplied ClockingStatus.
        /// </summary>
        internal void UpdateStatus(ClockingStatus newStatus)
        {
            this.TraceSource.TraceEvent(TraceEventType.Verbose, 0, "DeviceSampleRateHandler.UpdateStatus {0} {1}.", this.ParentDevice.DebugName, newStatus);

            var oldStatus = this.LatestStatus;
            // The setter may raise StatusChanged before OnStatusUpdateReceived runs.
            this.LatestStatus = newStatus;
            this.OnStatusUpdateReceived();

            // The first report after a reset has no old status to compare, so the parent is not
            // notified then.
            if (oldStatus != null && (oldStatus.PreferredMaster != newStatus.PreferredMaster))
            {
                this.ParentDevice.HandleClockingStatusChanged(oldStatus);
            }
        }

        protected override void ResetStatus()
        {
            // Raises a change if a status was held. Afterwards both request methods return
            // StateUnestablished until a new report arrives.
            this.LatestStatus = null;
        }

        protected override void RequestStatusUpdate()
        {
            // The send result is ignored here. Any reply arrives later through UpdateStatus.
            this.ParentDevice.SendConMonControlMessage(() => new ClockingStatusControlMessageFactory().BuildQueryMessage(this.ParentDevice.SamplingClockDeviceName), "RequestStatusUpdate");
        }

        // Convenience methods for associating integer 0/1 values with the booleans
        // that are usually used to reason about them here.
        static bool PreferredMasterAsBool(uint preferredMasterAsNum)
        {
            if (preferredMasterAsNum == 0)
            {
                return false;
            }
            else if (preferredMasterAsNum == 1)
            {
                return true;
            }
            else
            {
                throw new ArgumentException("PreferredMaster can only be 1 or 0", "preferredMaster");
            }
        }

        static bool ClockSourceAsBool(ushort clockSourceAsNum)
        {
            return clockSourceAsNum != 0;
        }
    }
}
