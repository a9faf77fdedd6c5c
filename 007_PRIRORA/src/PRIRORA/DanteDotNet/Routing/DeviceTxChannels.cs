using System;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// A container class which encapsulates the TX-specific portion of a device's channel collection, and
    /// provides related info when queried by client code.
    /// </summary>
    public sealed class DeviceTxChannels : DeviceChannels<TxChannel>
    {
        #region Construction

        /// <summary>
        /// NOTE: Only instantiated by RoutingDevice class
        /// </summary>
        internal DeviceTxChannels(Func<nint[]> channelHandleProvider, System.Diagnostics.TraceSource globalTraceSource)
            : base(channelHandleProvider)
        {
            m_globalTraceSource = globalTraceSource;
        }

        #endregion

        #region Object Override and Properties

        /// <summary>
        /// Descriptor of the invocation target type, used by member functions to facilitate
        /// implementation of polymorphic behavior.
        /// </summary>
        public override string Description => "TX channels";

        #endregion

        #region Channel Management

        /// <summary>
        /// Given the handle of a unique TxChannel object from the device service, returns the corresponding
        /// TxChannel instance, or builds it first if necessary.
        /// </summary>
        /// <param name="channelHandle"></param>
        protected override TxChannel GetChannelByHandle(IntPtr channelHandle)
        {
            // Reuses a cached instance for a known handle, so label state and subscribers survive
            // a refresh.
            return TxChannel.GetOrBuild(channelHandle, m_globalTraceSource);
        }

        // Note: The caller needs to hold the SU lock
        public TxChannel GetChannelByNameOrLabel(string name)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(name != null, "name is null");
            // Matches either the channel name or any of its labels; the first match in collection
            // order is returned.
            return GetChannel(channel => channel.HasNameOrLabel(name));
        }

        /// <summary>
        /// Refreshes the labels of all TX channels.
        /// </summary>
        internal void ReceiveChannel()
        {
            // Runs RefreshLabels on every channel while holding the collection lock, so it must
            // not block or modify the collection.
            ForAllChannels(channel => channel.RefreshLabels());
        }

        /// <summary>
        /// Marks the Tx channel with the given index as stale so that its data is refreshed.  Typically called by our
        /// OnGetTxChannelInfoComplete handler. Should only be called on SU thread, assumes the lock.
        /// </summary>
        /// <param name="channelHandle">the index of the channel to be updated</param>
        internal void ReceiveChannel(uint channelHandle)
        {
            // The parameter is treated as a channel index; an unknown index does nothing.
            var tx = GetChannelByIndex(channelHandle);
            tx?.MarkChannelAsStale();
        }
        #endregion

        #region Private Data

        private readonly System.Diagnostics.TraceSource m_globalTraceSource;
        #endregion

    }  // end class DeviceTxChannels
} // end namespace PRIRORA.DanteDotNet.Routing
