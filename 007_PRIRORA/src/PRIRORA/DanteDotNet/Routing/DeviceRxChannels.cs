using System.Diagnostics;

namespace PRIRORA.DanteDotNet.Routing
{
    using System;

    // A container class which encapsulates the RX-specific portion of a device's
    // channel collection, and provides related info when queried by client code.
    public sealed class DeviceRxChannels : DeviceChannels<RxChannel>
    {
        #region Construction

        // NOTE: Only instantiated by RoutingDevice class
        internal DeviceRxChannels(Func<IntPtr[]> channelHandleProvider,
                                  TraceSource globalTraceSource)
            : base(channelHandleProvider)
        {
            m_globalTraceSource = globalTraceSource;
        }
        #endregion

        #region Object Override and Properties

        // Human-readable descriptor of the invocation target type, used by object
        // overrides to facilitate implementation of polymorphic behavior.
        public override string Description => "RX channels";
        #endregion

        #region Channel Management
        // Given the handle of a unique RxChannel object from the device service, returns
        // the corresponding RxChannel instance, or builds it first if necessary.
        // Thread Affinity: client thread (no su lock required), su_thread (locking su lock assumed)
        protected override RxChannel GetChannelByHandle(IntPtr channelHandle)
        {
            // Reuses a cached instance for a known handle, so subscription state and event
            // subscribers survive a refresh.
            return RxChannel.GetOrBuild(channelHandle, m_globalTraceSource);
        }

        // Marks the RX channel with the given index as stale so that its data is
        // refreshed.  Typically called by our OnGetRxChannelInfoComplete handler.
        // Should only be called on SU thread, assumes the lock.
        internal void ReceiveChannel(UInt32 channelHandle)
        {
            // The parameter is treated as a channel index, not a handle; an unknown index does
            // nothing.
            var rx = GetChannelByIndex(channelHandle);
            rx?.MarkChannelAsStale();
        }
        #endregion

        #region Private Data

        private readonly TraceSource m_globalTraceSource;
        #endregion

    }  // end class DeviceRxChannels
}  // end namespace PRIRORA.DanteDotNet.Routing
