/*
 * Keeps the latest manufacturer-versions status reported for a routing device, and raises the base
 * class's status-changed notification only when the value really changes. Queries go out through
 * the parent device as ConMon control messages built from its sampling-clock device name, and
 * replies come in through UpdateStatus.
 */
using System;
using DanteFacade.ConMon;
using System.Diagnostics;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class DeviceManufacturerVersionsHandler : TimeoutRetryDeviceStatusHandler
    {
        private readonly RoutingDevice m_parentDevice;
        private DeviceManufacturerVersionsStatus m_latestStatus;

        internal DeviceManufacturerVersionsHandler(RoutingDevice parentDevice, TraceSource traceSource)
            : base(traceSource)
        {
            m_parentDevice = parentDevice;
        }

        public DeviceManufacturerVersionsStatus LatestStatus
        {
            get { return m_latestStatus; }
            private set
            {
                // The same reference, including null to null, is no change, and an equal non-null
                // value is ignored too, so repeated identical replies raise no event; null
                // replacing a value does count as a change.
                if (ReferenceEquals(value, m_latestStatus))
                    return;
                if (value != null && value.Equals(m_latestStatus))
                    return;
                m_latestStatus = value;
                OnStatusChanged();
            }
        }

        protected override void ResetStatus()
        {
            LatestStatus = null;
        }

        protected override void RequestStatusUpdate()
        {
            m_parentDevice.SendConMonControlMessage(BuildMessage, "RequestStatusUpdate");
        }

        internal void UpdateStatus(DeviceManufacturerVersionsStatus status)
        {
            // The status is set first so listeners see the new value, then the reply is reported
            // as received whether or not it changed.
            LatestStatus = status;
            OnStatusUpdateReceived();
        }

        private TxMessage BuildMessage()
        {
            return new ManufacturerVersionsQueryMessageFactory().BuildMessage(m_parentDevice.SamplingClockDeviceName);
        }
    }
}
