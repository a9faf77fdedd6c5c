using DanteFacade.Routing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

namespace PRIRORA.DanteDotNet.Routing
{
    using DanteFacade.Browsing;

    public sealed class RxChannel : DanteFacade.Routing.RxChannel
    {

        // Construction (Private -- use GetOrBuild to create instances of this type)
        private RxChannel(nint rxChannelHandle, TraceSource traceSource)
            : base(rxChannelHandle, traceSource)
        {
            m_channelHandle = rxChannelHandle;
            // Every constructed instance is registered in the cache by its handle; a second
            // construction for the same handle would replace the first.
            lock (s_channelDictionary)
            {
                s_channelDictionary[rxChannelHandle] = this;
            }
        }

        // public Methods
        public RoutingDevice HostDevice
        {
            get
            {
                var handle = this.GetHostDeviceHandle();
                // A zero handle means the channel has no host device, for example after a
                // disconnect.
                if (handle.ToInt64() == 0)
                {
                    return null;
                }
                // Yields null when the host is a Device that is not a RoutingDevice.
                return DanteFacade.Routing.Device.GetByHandle(handle) as RoutingDevice;
            }
        }

        public override string DebugName
        {
            get
            {
                var hostDevice = HostDevice;
                return hostDevice != null ? hostDevice.DebugName + ".RX." + Name : "Disconnected RxChannel";
            }
        }

        // Refreshes our locally cached channel properties by getting the most current
        // channel info from the device service
        public override void RefreshProperties()
        {
            base.RefreshProperties();
            // SubscriptionChanged fires only when the name actually differs after the base
            // refresh, using ordinal string comparison.
            var newSubscriptionName = this.SubscriptionName;
            if (m_subscriptionName != newSubscriptionName)
            {
                m_subscriptionName = newSubscriptionName;
                OnSubscriptionChanged();
            }
        }

        // Submit a request to the device service to set a new name for this RxChannel.
        public bool RequestSetName(DanteFacade.Routing.ApplyStringRequest request)
        {
            // WARN: The dotnet version ignores non-device requests
            if (HostDevice != null)
            {
                // HostDevice is evaluated twice and could become null in between if the device
                // disconnects.
                HostDevice.EnqueueRequestWork(request, SetName);
                return true;
            }
            return false;
        }

        // Submit a request to the device service to subscribe this RxChannel as the
        // request says.
        public bool RequestSetSubscription(SubscriptionRequest request)
        {
            var hostDevice = HostDevice;
            if (hostDevice != null)
            {
                hostDevice.EnqueueRequestWork(request, SetSubscription);
                return true;
            }
            return false;
        }

        // Submit a request to the device service to remove the name for this
        // RxChannel.
        public bool RequestRemoveName(DanteFacade.BlankRequest request)
        {
            // WARN: The dotnet version ignores non-device requests
            if (HostDevice != null)
            {
                HostDevice.EnqueueRequestWork(request, RemoveName);
                return true;
            }
            return false;
        }

        // Provides a client access to the subscription data for this channel in a
        // client-friendly format.
        public void GetSubscriptionData(out string subscriptionDeviceName, out string subscriptionChannelName)
        {
            subscriptionDeviceName = this.SubscriptionDeviceName;
            // A device name of "." denotes the local host device, so it is replaced with this
            // channel's own device name.
            if (string.Equals(subscriptionDeviceName, ".", StringComparison.Ordinal))
            {
                subscriptionDeviceName = HostDevice?.Names.ProvisionalName;
            }
            subscriptionChannelName = this.SubscriptionChannelName;
        }

        // Returns true if this receive channel is currently subscribed to the
        // given transmit channel. Checks if the device and channel names match, or
        // if the TX channel's labels match the incoming channel name.  Note this
        // uses the ONA-format device and channel names, not AES67 SDPs.
        public bool IsSubscribedTo(TxChannel txChannel)
        {
            GetSubscriptionData(out var subscribedDeviceName, out var subscribedChannelName);

            // Empty or null means no subscription, or a "." subscription whose host device is
            // gone.
            if (string.IsNullOrEmpty(subscribedDeviceName))
            {
                return false;
            }

            // If the device names don't match we are definitely not subscribed
            if (!string.Equals(txChannel.HostDevice?.Names.ProvisionalName, subscribedDeviceName, System.StringComparison.Ordinal))
            {
                return false;
            }

            // Check if the incoming and outgoing channel names are the same
            if (!string.Equals(txChannel.Name, subscribedChannelName, System.StringComparison.Ordinal))
            {
                // Names are not the same but since we are upsampling now, it might still be subscribed because of the label
                var labels = txChannel.Labels;
                // Without labels and without a name match there is nothing more to compare.
                if (labels.Count == 0)
                {
                    return false;
                }

                // Check the transmit channel labels
                if (!labels.Values.Any(label => string.Equals(label, subscribedChannelName, System.StringComparison.Ordinal)))
                {
                    // Neither name nor label matches so we are definitely not subscribed
                    return false;
                }
            }

            return true;
        }

        // Returns true if this receive channel is subscribe to the given sdp guid and device slot.
        // Only supports AES67.
        public bool IsSubscribedTo(string sdpGuid, int slot)
        {
            ulong sessionId = 0;
            ushort subscribedSlot = 0;
            // Only AES67 flow subscriptions supply a session id and slot; anything else returns
            // false here.
            if (!GetAes67FlowSubscriptionData(ref sessionId, ref subscribedSlot))
            {
                return false;
            }

            var sdp = Sdp.GetAllValidSdpDescriptors().FirstOrDefault(s => s.Guid == sdpGuid);
            if (sdp is null)
            {
                return false;
            }

            // Both the SDP session id and the slot must match; for example, session 42 and slot 3
            // need sessionId 42 and subscribedSlot 3.
            return sdp.Session.Id == sessionId && slot == subscribedSlot;
        }

        // Disposes this RxChannel instance
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing) // false indicates called from finalizer
                {
                    // Subscribers are dropped so a disposed channel raises no more events and does
                    // not keep handlers alive.
                    m_subscriptionChanged = null;
                    lock (s_channelDictionary)
                    {
                        // Removing the handle from the cache makes a later GetOrBuild for the same
                        // handle create a new instance.
                        s_channelDictionary.Remove(m_channelHandle);
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }


        #region Object overrides

        public override string ToString()
        {
            return this.DebugName;
        }

        public override string ToVerboseString()
        {
            var sbuilder = new StringBuilder().Append(this.ToString()).Append(" [").Append(this.Formats).Append("]");
            if (this.MuteStatus)
            {
                sbuilder.Append("[muted]");
            }
            var name = this.SubscriptionName;
            if (name != null)
            {
                sbuilder.Append(" [subscription: ").Append(name).Append(", latency: ").Append(this.SubscriptionLatency).Append("]");
            }
            return sbuilder.ToString();
        }
        #endregion

        #region Event Handlers

        // Backing store for SubscriptionChanged event
        // Note: This is driven by RefreshProperties
        private EventHandler m_subscriptionChanged;

        // Allows client code to subscribe to this event, which notifies clients
        // when our local copy of the channel's subscription info has been updated.
        public event EventHandler SubscriptionChanged
        {
            add
            {

                EventHandler callback;
                EventHandler srcCallback = m_subscriptionChanged;
                do
                {
                    callback = srcCallback;
                    var newCallback = (EventHandler)System.Delegate.Combine(callback, value);
                    srcCallback = Interlocked.CompareExchange(ref m_subscriptionChanged, newCallback, callback);
                }
                while (srcCallback != callback);
            }
            remove
            {
                EventHandler callback;
                EventHandler srcCallback = m_subscriptionChanged;
                do
                {
                    callback = srcCallback;
                    var newCallback = (EventHandler)System.Delegate.Remove(callback, value);
                    srcCallback = Interlocked.CompareExchange(ref m_subscriptionChanged, newCallback, callback);
                }
                while (srcCallback != callback);
            }
        }

        // Tells the world that our local copy of subscription info has changed.
        private void OnSubscriptionChanged()
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "OnSubscriptionChanged {0}", DebugName);
            m_subscriptionChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion


        // Private Data
        private readonly nint m_channelHandle;
        private static readonly Dictionary<nint, RxChannel> s_channelDictionary = new();
        private string m_subscriptionName;

        public static RxChannel GetOrBuild(nint handle, TraceSource traceSource)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(traceSource != null);
            lock (s_channelDictionary)
            {
                // Lookup and construction happen under one lock, so two threads cannot build two
                // instances for the same handle.
                return s_channelDictionary.TryGetValue(handle, out var value) ? value : new RxChannel(handle, traceSource);
            }
        }

    }  // end class RxChannel
}  // end namespace PRIRORA.DanteDotNet.Routing
