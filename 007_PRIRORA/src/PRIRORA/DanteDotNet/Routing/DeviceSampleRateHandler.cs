/*
 * Caches a device's sample rate status and checks rate change requests against it before sending a
 * control message through the routing device. Status reports come in through UpdateStatus, which
 * stores the report, signals that an update was received and passes the previous rate to the
 * routing device when the current rate moves. ResetStatus and RequestStatusUpdate override hooks
 * of the base handler: one clears the cache, the other sends a query addressed to the sampling
 * clock device name.
 */
using System;
using System.Linq;
using System.Diagnostics;
using DanteFacade;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// Provides sample rate status and sample rate change functionality for a RoutingDevice.
    /// </summary>
    public sealed class DeviceSampleRateHandler : TimeoutRetryDeviceStatusHandler
    {
        // My DanteDotNet.Routing.RoutingDevice
        readonly RoutingDevice routingDevice;

        // The latest sample rate status received from the device.
        DanteFacade.ConMon.DeviceSampleRateStatus latestStatus;

        // Sole ctor is only accessible to this assembly
        internal DeviceSampleRateHandler(RoutingDevice routingDevice, TraceSource traceSource)
            : base(traceSource)
        {
            this.routingDevice = routingDevice;
        }


        // read-only accessor
        public DanteFacade.ConMon.DeviceSampleRateStatus LatestStatus
        {
            get
            {
                return latestStatus;
            }
            private set
            {
                // The same instance, including null replacing null, is no change. Otherwise Equals
                // compares values, so OnStatusChanged fires only for a differing status.
                if (ReferenceEquals(value, latestStatus))
                {
                    return; // same
                }

                // A null value with a cached status skips this test, so clearing the cache counts
                // as a change.
                if (!(value is null) && value.Equals(latestStatus))
                {
                    return; // same
                }

                latestStatus = value;
                OnStatusChanged();
            }
        }


        public SampleRateChangeRequestResult RequestSetSampleRate(uint sampleRate)
        {
            // The checks run in order. For example, with rates {44100, 48000} and a current rate
            // of 48000, a request for 96000 returns RateUnsupported before the mode is checked,
            // and 48000 returns NoChange.
            var status = LatestStatus;

            if (status is null)
            {
                return SampleRateChangeRequestResult.StateUnestablished;
            }

            if (!status.AvailableRates.Contains(sampleRate))
            {
                return SampleRateChangeRequestResult.RateUnsupported;
            }

            if (status.CurrentRate == sampleRate)
            {
                return SampleRateChangeRequestResult.NoChange;
            }

            if (status.Mode == DeviceSampleRateMode.Fixed)
            {
                return SampleRateChangeRequestResult.RateIsFixed;
            }

            // make the request
            TraceSource.TraceEvent(TraceEventType.Information, 0,
                "Sending request to set sample rate of {0} to {1}.",
                routingDevice, sampleRate);

            // Ok means only that the send succeeded; the new rate appears only when a later status
            // reaches UpdateStatus.
            if (!routingDevice.SendConMonControlMessage(() => (new SampleRateControlMessageFactory().BuildControlMessage(routingDevice.SamplingClockDeviceName, sampleRate)), nameof(RequestSetSampleRate)))
            {
                return SampleRateChangeRequestResult.CommsFailed;
            }

            return SampleRateChangeRequestResult.Ok;
        }

        /// <summary>
        /// Clears the cached status.
        /// </summary>
        protected override void ResetStatus()
        {
            // Going through the setter raises OnStatusChanged when a status was cached.
            LatestStatus = null;
        }


        protected override void RequestStatusUpdate()
        {
            // The send result is not checked here.
            routingDevice.SendConMonControlMessage(QueryMessage, nameof(RequestStatusUpdate));
        }

        /// <summary>
        /// Called when a DeviceSampleRateStatus arrives from the device.
        /// </summary>
        /// <param name="sampleRateStatus"></param>
        internal void UpdateStatus(DanteFacade.ConMon.DeviceSampleRateStatus sampleRateStatus)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "DeviceSampleRateHandler.UpdateStatus {0} {1}.", 
                routingDevice.DebugName,
                sampleRateStatus);

            // The previous status is kept before it is overwritten. No rate-change callback
            // happens on the first report because the previous status is null.
            var previousStatus = LatestStatus;
            LatestStatus = sampleRateStatus;
            OnStatusUpdateReceived();
            
            // the current rate has changed
            if (!(previousStatus is null) && previousStatus.CurrentRate != sampleRateStatus.CurrentRate)
            {
                // For example, with a previous rate of 44100 and a new rate of 48000, this passes
                // 44100.
                routingDevice.HandleSampleRateChanged(previousStatus.CurrentRate);
            }
        }
        
        
        TxMessage QueryMessage()
        {
            return new SampleRateControlMessageFactory().BuildQueryMessage(routingDevice.SamplingClockDeviceName);
        }

    }
}
