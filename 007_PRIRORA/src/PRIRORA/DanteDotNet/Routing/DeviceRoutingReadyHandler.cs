/*
 * Keeps a single ready flag for a routing device and raises StatusChanged only when the flag
 * flips; a reset sets it back to false. Queries go through the parent as ConMon routing-ready
 * messages built from its sampling-clock device name, and replies arrive through UpdateStatus.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class DeviceRoutingReadyHandler : TimeoutRetryDeviceStatusHandler
    {
        private readonly RoutingDevice m_parentDevice;

        public bool m_routingIsReady;
        
		internal DeviceRoutingReadyHandler(RoutingDevice parentDevice, TraceSource traceSource)
            : base(traceSource)
        {
            m_parentDevice = parentDevice;
        }

        public bool RoutingIsReady
        {
            get { return m_routingIsReady; }
            private set
            {
                // Comparing with the current value means repeated identical replies raise no
                // event; for example, a false reply after a reset does nothing.
                if (!value.Equals(m_routingIsReady))
                {
                    m_routingIsReady = value;
                    OnStatusChanged();
                }
            }
        }

        protected override void ResetStatus()
        {
            RoutingIsReady = false;
        }

        protected override void RequestStatusUpdate()
        {
            m_parentDevice.SendConMonControlMessage(BuildMessage, "RequestStatusUpdate");
        }

        internal void UpdateStatus(RoutingReadyStatus status)
        {
            // The flag is applied first, then the reply is reported as received even if the flag
            // did not change.
            RoutingIsReady = status.IsReady;
            OnStatusUpdateReceived();
        }

        private TxMessage BuildMessage()
        {
            return new RoutingReadyQueryMessageFactory().BuildMessage(m_parentDevice.SamplingClockDeviceName);
        }
    }
}
