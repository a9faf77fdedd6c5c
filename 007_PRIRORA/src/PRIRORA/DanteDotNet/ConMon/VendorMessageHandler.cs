/*
 * Base for per-vendor handlers: each one names the VendorId it serves and handles control and
 * monitoring messages.
 */
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
    public abstract class VendorMessageHandler
    {
        public abstract VendorId VendorId { get; }

        protected internal abstract void HandleControlMessage( RxMessage message);
        protected internal abstract void HandleMonitoringMessage( RxMessage message, ChannelType channel, ChannelDirection direction);
    }
}
