using DanteFacade;

namespace PRIRORA.TempestDante.Metering
{
    /// <summary>
    /// Base for metering consumers. It binds one device and the channel ranges to meter. The device
    /// may be null here, but the registry rejects such a client.
    /// </summary>
    public abstract class MeteringClient
    {
        /// <summary>
        /// The slot range whose Numbers are filled in by the allocator while the client is
        /// connected.
        /// </summary>
        public abstract SlotRange SlotRange { get; }

        protected MeteringClient(DeviceId deviceId, DanteChannelRanges channelRanges)
        {
            this.DeviceId = deviceId;
            channelRangesValue = channelRanges;
        }

        /// <summary>
        /// The subscribed device.
        /// </summary>
        public DeviceId DeviceId
        {
            get; private set;
        }

        /// <summary>
        /// The channel ranges on the subscribed device that are subscribed to.
        /// </summary>
        public DanteChannelRanges ChannelRanges
        {
            get
            {
                return channelRangesValue;
            }
        }

        /// <summary>
        /// Callback when the server drops his services.
        /// </summary>
        protected internal virtual void HandleDroppedFromServer()
        {
        }

        private readonly DanteChannelRanges channelRangesValue;
    }
}
