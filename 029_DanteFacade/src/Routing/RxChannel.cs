using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;

using DanteFacade;
using System.ComponentModel;

namespace DanteFacade.Routing
{
    /// <summary>
    /// What information is tracked about a receive channel that was discovered from its parent Device
    /// </summary>
    public abstract class RxChannel : Channel, IDisposable
    {

        /// <summary>
        /// Native receive channel pointer; MarkAsFreed sets it to zero, after which every accessor
        /// must go through Invalidated first.
        /// </summary>
        IntPtr m_id = IntPtr.Zero;

        TraceSource m_traceSource;
                      
        /// <summary>
        /// Starts as host defaults until something else replaces it.
        /// </summary>
        ValueType m_formats = HostDeviceCapabilities.Default;

        // internal variables guarded by object lock
        object m_lock = new object();

        UInt32 m_markedStaleCount = 0;

        UInt32 m_refreshPropertiesCount = 0;

        UInt32 m_foundStaleCount = 0;       // number of times GetChannelState returned "stale"
        protected RxChannel(IntPtr rxChannelHandle, TraceSource traceSource)
        {
            m_id = rxChannelHandle;
            m_traceSource = traceSource;
        }

        /// <summary>Asks the host device to give this channel the request's name.</summary>
        protected unsafe void SetName(ApplyStringRequest request)
        {
            SubmitOnHostDevice(request, () => NativeMethods.dr_rxchannel_set_name((dr_rxchannel*)m_id.ToPointer(), request.Id, request.StringChars));
        }

        /// <summary>Asks the host device to give this channel back its default name.</summary>
        protected unsafe void RemoveName(BlankRequest request)
        {
            SubmitOnHostDevice(request, () => NativeMethods.dr_rxchannel_set_name((dr_rxchannel*)m_id.ToPointer(), request.Id, null));
        }

        /// <summary>Asks the host device to subscribe this channel as the request says (a blank subscription unsubscribes it).</summary>
        protected unsafe void SetSubscription(SubscriptionRequest request)
        {
            request.RxChannelId = m_id;
            SubmitOnHostDevice(request, () => NativeMethods.dr_rxchannel_subscribe((dr_rxchannel*)m_id.ToPointer(), request.Id, request.Subscription.DeviceNameChars, request.Subscription.ChannelNameChars));
        }

        void SubmitOnHostDevice(Request request, Func<uint> submit)
        {
            var device = Device.GetByHandle(GetHostDeviceHandle());
            if (device == null || Invalidated) request.ProcessResponse(Result.NotFound);
            else device.SubmitRequest(request, _ => submit());
        }

        /// <summary>
        /// Reads the AES67 session id and slot of the flow this channel is subscribed through;
        /// false when the channel sits in no AES67 flow.
        /// </summary>
        protected unsafe bool GetAes67FlowSubscriptionData(ref ulong sessionId, ref ushort slot)
        {
            lock (m_lock)
            {
                if (Invalidated) return false;
                dr_rxchannel* channel = (dr_rxchannel*)m_id.ToPointer();
                dr_device* device = (dr_device*)GetHostDeviceHandle().ToPointer();
                dr_handle* flow = null;
                ulong id = 0;
                if (device == null || NativeMethods.dr_device_rxflow_with_channel(device, channel, &flow) != 0 || flow == null) return false;
                if (NativeMethods.dr_rxflow_get_aes67_sdp_session_id(flow, &id) != 0) return false;
                sessionId = id;
                slot = NativeMethods.dr_rxchannel_get_flow_slot_id(channel);
                return true;
            }
        }

#region Public interface

        /// <summary>
        /// The current name of the channel. This is a mutable value and should not be relied upon for the purposes of identification.
        /// </summary>
        public override unsafe String Name
        {
            get
            {
                lock (m_lock)
                {
                    // Will throw an exception if channel has been invalidated
                    if (this.Invalidated) throw new ObjectDisposedException("RxChannel has been disposed, so name can not be obtained");

                    return new String(NativeMethods.dr_rxchannel_get_name((dr_rxchannel*)m_id.ToPointer()));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance mute status.
        /// </summary>
        /// <value>
        /// <c>true</c> if mute status; otherwise, <c>false</c>.
        /// </value>
        public override unsafe bool MuteStatus
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (m_lock)
                {
                    if (Invalidated) return false;
                    // Native flag is compared to 1 exactly; any other nonzero value reads as
                    // unmuted.
                    return NativeMethods.dr_rxchannel_is_muted((dr_rxchannel*)m_id.ToPointer()) == 1 ? true : false;
                }
            }
        }

        public unsafe String SubscriptionName
        {
            get
            {
                lock (m_lock)
                {
                    if (Invalidated) return null;

                    sbyte* subscription_name = NativeMethods.dr_rxchannel_get_subscription((dr_rxchannel*)m_id.ToPointer());
                    // Null means no subscription; the native text is copied into a managed string
                    // while still under the lock.
                    if (subscription_name == null) return null;
                    else return new String(subscription_name);
                }

            }
        }       
        /// <summary>
        /// Gets the subscription latency in microseconds.
        /// </summary>
        /// <value>
        /// The subscription latency.
        /// </value>        
        public unsafe UInt32 SubscriptionLatency
        {
            get
            {
                lock (m_lock)
                {
                    // Zero is returned both when disposed and for a real zero latency; the two
                    // cannot be told apart.
                    if (Invalidated) return 0;
                    return NativeMethods.dr_rxchannel_get_subscription_latency_us((dr_rxchannel*)m_id.ToPointer());
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can subscribe to host device.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can subscribe to host device; otherwise, <c>false</c>.
        /// </value>
        public unsafe bool CanSubscribeToHostDevice
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (m_lock)
                {
                    if (Invalidated) return false;
                    return (NativeMethods.dr_rxchannel_can_subscribe_to_self((dr_rxchannel*)m_id.ToPointer()) == 1) ? true : false;
                }
            }
        }

        /// <summary>
        /// Gets the subscription status.
        /// </summary>
        /// <value>
        /// The subscription status.
        /// </value>
        public unsafe RxStatus SubscriptionStatus
        {
            get
            {
                lock (m_lock)
                {
                    // RxStatus.None stands for a disposed channel.
                    if (Invalidated) return RxStatus.None;

                    return (RxStatus)NativeMethods.dr_rxchannel_get_status((dr_rxchannel*)m_id.ToPointer());
                }
            }
        }

#endregion
        /// <summary>
        /// Polls for any changes since the last time it was polled or updated, fires appropriate events for each of them. Accessors can run on multiple threads but Update() calls should all be made on the same thread when synchronizing access to accessors is important.
        /// </summary>
        public override unsafe void RefreshProperties()
        {
            EventHandler EventNameChanged;
            EventArgs eventArgs;

            lock (m_lock)
            {
                // Counted before the invalidation check, so refreshes of a disposed channel still
                // add to the count.
                ++m_refreshPropertiesCount;

                if (Invalidated) return;

                if (NativeMethods.dr_rxchannel_is_stale((dr_rxchannel*)m_id.ToPointer())!= 0)
                {
                    ++m_foundStaleCount;
                }
            }
            // NameChanged fires outside the lock so handlers may call back into accessors without
            // deadlock; it fires on every refresh, not only when the name changes.
            eventArgs = EventArgs.Empty;
            // Copy the delegate first so an unsubscribe on another thread between the null check
            // and the call cannot cause a null call.
            EventNameChanged = this.NameChanged;
            if (EventNameChanged != null)
            {
                EventNameChanged(this, eventArgs);
            }
        }

        /// <summary>
        /// Gets the handle to the device this receive channel belongs to.
        /// </summary>
        /// <returns>
        /// IntPtr that opaquely wraps the device needed to make queries to a device bound to it
        /// </returns>
        public unsafe IntPtr GetHostDeviceHandle()
        {
            IntPtr deviceHandle = IntPtr.Zero;

            lock (m_lock)
            {
                // Zero is returned silently when disposed but traced as an error when the native
                // call yields null.
                if (Invalidated) return IntPtr.Zero;

                dr_rxchannel* rxChannel = (dr_rxchannel*)m_id.ToPointer();

                 deviceHandle = new IntPtr(NativeMethods.dr_rxchannel_get_device(rxChannel));

                if (deviceHandle == IntPtr.Zero)
                {
                    m_traceSource.TraceEvent(TraceEventType.Error, 0, "DanteFacade.Routing.RxChannel.GetHostDeviceHandle: got NULL IntPtr");
                }
            }

            return deviceHandle;
        }

        /// <summary>
        /// Called when [event name changed].
        /// </summary>
        public event EventHandler NameChanged;

        /// <summary>
        /// Tracks the number of times this channel has been marked as stale.
        /// </summary>
        /// <value>
        /// The marked stale count.
        /// </value>
        public UInt32 MarkedStaleCount
        {
            get
            {
                return m_markedStaleCount;
            }
        }

        /// <summary>
        /// Tracks the number of times the channel has called DR to get its properties
        /// </summary>
        /// <value>
        /// The refresh properties count.
        /// </value>
        public uint RefreshPropertiesCount
        {
            get
            {
                return m_refreshPropertiesCount;
            }
        }

        /// <summary>
        /// Tracks the number of times this channel has been found to be stale.
        /// </summary>
        /// <value>
        /// The found stale count.
        /// </value>
        public uint FoundStaleCount
        {
            get
            {
                return m_foundStaleCount;
            }
        }
        /// <summary>
        /// Resets the diagnostic counts.
        /// </summary>
        public void ResetDiagnosticCounts()
        {
            // Reset without the lock, so a concurrent refresh or mark can increment between these
            // writes.
            m_foundStaleCount = 0;
            m_refreshPropertiesCount = 0;
            m_markedStaleCount = 0;
        }

        /// <summary>
        /// Marks the channel as stale.
        /// </summary>
        public unsafe override void MarkChannelAsStale()
        {
            lock (m_lock)
            {
                if (Invalidated) return;

                ++m_markedStaleCount;
                NativeMethods.dr_rxchannel_mark_stale((dr_rxchannel*)m_id.ToPointer());
            }
        }

        /// <summary>
        /// Gets the trace source.
        /// </summary>
        protected TraceSource TraceSource
        {
            get
            {
                return m_traceSource;
            }
        }

        /// <summary>
        /// Gets the Name if the subscribed Transmit Device.
        /// </summary>
        /// <value>
        /// The subscription device name.
        /// </value>
        protected unsafe string SubscriptionDeviceName
        {
            get
            {
                lock (m_lock)
                {
                    if (Invalidated) return null;

                    sbyte* subscription_name = NativeMethods.dr_rxchannel_get_subscription_device((dr_rxchannel*)m_id.ToPointer());
                    if (subscription_name == null) return null;
                    else return new String(subscription_name);
                }
               
            }
        }

        /// <summary>
        /// Gets the name of the subscription channel.
        /// </summary>
        /// <value>
        /// The name of the subscription channel.
        /// </value>
        protected unsafe string SubscriptionChannelName
        {
            get
            {
                lock (m_lock)
                {
                    if (Invalidated) return null;

                    sbyte* subscription_name = NativeMethods.dr_rxchannel_get_subscription_channel((dr_rxchannel*)m_id.ToPointer());
                    if (subscription_name == null) return null;
                    else return new String(subscription_name);
                }
            }
        }

        /// <summary>
        /// Gets the native handle of this channel.
        /// </summary>
        /// <returns>
        /// The native receive channel handle.
        /// </returns>
        internal unsafe dr_rxchannel* GetHandle()
        {
            return (dr_rxchannel*) m_id.ToPointer();
        }

#region Internal interface

        /// <summary>
        /// A Unique Id provided by this device. Not a global device ID.
        /// </summary>
        internal unsafe override UInt16 DanteId
        {
            get
            {
                lock (m_lock)
                {
                    // Throws instead of returning a default, since no placeholder id could be told
                    // apart from a real one.
                    if (Invalidated) throw new ObjectDisposedException("RxChannel has been disposed, so Dante ID can not be obtained");
                    return NativeMethods.dr_rxchannel_get_id((dr_rxchannel*)m_id.ToPointer());
                }
            }
        }

#endregion

        /// <summary>The formats the channel takes; host defaults until the channel reports its own.</summary>
        public override ValueType Formats
        {
            get { lock (m_lock) return m_formats; }
        }

        /// <summary>True once the native channel has been freed.</summary>
        internal override bool Invalidated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_id == IntPtr.Zero; }
        }

        internal unsafe override bool IsStale
        {

            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (m_lock)
                {
                    if (Invalidated) return false;
                    // Exactly 1 means stale; RefreshProperties instead treats any nonzero value as
                    // stale.
                    return NativeMethods.dr_rxchannel_is_stale((dr_rxchannel*)m_id.ToPointer()) == 1 ? true : false;
                }
            }
        }

        internal unsafe byte AvailableConnections
        {
            get 
            {
                lock (m_lock)
                {
                    if (Invalidated) throw new ObjectDisposedException("RxChannel has been disposed, so available connections can not be obtained");
                    return NativeMethods.dr_rxchannel_get_connections_available((dr_rxchannel*)m_id.ToPointer());
                }
            }
        }

        internal unsafe byte ActiveConnections
        {
            get
            {
                lock (m_lock)
                {
                    if (Invalidated) throw new ObjectDisposedException("RxChannel has been disposed, so active connections can not be obtained");
                    return NativeMethods.dr_rxchannel_get_connections_active((dr_rxchannel*)m_id.ToPointer());
                }
            }
        }

        unsafe void MarkAsFreed()
        {
            lock (m_lock)
            {
                // Only drops the pointer; the native channel is owned and freed elsewhere.
                m_id = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Releases the resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                MarkAsFreed();
            }
        }

        /// <summary>
        /// Releases the resources used by this <see cref="RxChannel"/> instance.
        /// </summary>
        /// <seealso cref="System.IDisposable.Dispose"/>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
