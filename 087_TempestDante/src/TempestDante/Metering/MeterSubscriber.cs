using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using PRIRORA.Severity;

namespace TempestDante.Metering
{
    /// <summary>
    /// Contains methods for subscribing to and unsubscribing from device meters.
    /// </summary>
    internal class MeterSubscriber
    {
        /// <summary>
        /// Subscribe and unsubscribe requests both go through this handler.
        /// </summary>
        private readonly ClientSubscriptionsHandler subscriptionsHandler;

        /// <summary>
        /// The handler is stored as given, with no null check.
        /// </summary>
        public MeterSubscriber(ClientSubscriptionsHandler activityManager)
        {
            this.subscriptionsHandler = activityManager;
        }

        /// <summary>
        /// Shared by the static callbacks, since they get only the request and no instance.
        /// </summary>
        private static readonly SeverityTraceSource trace = SeverityTraceSource.Build<MeterSubscriber>(true);

        /// <summary>
        /// Subscribes to a device's <see cref="ChannelType.DeviceMeters"/>.
        /// </summary>
        public void Subscribe(Device device)
        {
            // Build the request
            SubscriptionRequest request = BuildRequest(device, OnSubscribed);

            // Make the request
            this.subscriptionsHandler.RequestSubscribe(request);
        }

        /// <summary>
        /// UnSubscribes from a device's <see cref="ChannelType.DeviceMeters"/>.
        /// </summary>
        public void Unsubscribe(Device device)
        {
            // Build the request
            SubscriptionRequest request = BuildRequest(device, OnUnsubscribed);

            // Make the request
            this.subscriptionsHandler.RequestUnsubscribe(request);
        }

        #region Helper

        /// <summary>
        /// Handles callback from subscribe request.
        /// </summary>
        private static void OnSubscribed(SubscriptionRequest request)
        {
            // Results are only traced; a failed subscription is not retried and is not reported
            // back to the caller.
            if (request.WasSuccessful)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                    "Successfully subscribed to metering on {0}", request.DeviceName);
            }
            else
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "Failed to subscribe to metering on {0}", request.DeviceName);
            }
        }

        /// <summary>
        /// Handles callback from unSubscribe request.
        /// </summary>
        private static void OnUnsubscribed(SubscriptionRequest request)
        {
            // Failure is only logged here; registry state is not rolled back.
            if (request.WasSuccessful)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                    "Successfully unsubscribed from metering on {0}", request.DeviceName);
            }
            else
            {
                // The trace error is the only record left of a failed unsubscribe.
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "Failed to unsubscribe from metering on {0}", request.DeviceName);
            }
        }

        // Used by both subscribing and unSubscribing, because they're identical
        // but for the request callback.
        private static SubscriptionRequest BuildRequest(Device device, RequestCallback<SubscriptionRequest> callback)
        {
            // Build the request
            var request = new SubscriptionRequest(ChannelType.DeviceMeters, device.Name) {
                Callback = callback
            };
            // Each call builds a new request, so callers never share one between subscribing and
            // unsubscribing. The device is named by Device.Name, not by its ID.
            return request;
        }

        #endregion
    }
}
