/*
 * Configures a ConMon client through IconInfo.UnregisterPage. It always asks for temporary-unicast
 * transmit monitoring messages, and it also subscribes globally to transmit channels when the
 * environment marks this as a heavyweight controller.
 */
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    internal sealed class DirectoryLayout : IconInfo
    {
        public DirectoryLayout()
        {
        }

        /// <summary>
        /// Reads the environment setting on each access, so a change to that setting takes effect
        /// on the next UnregisterPage call.
        /// </summary>
        public bool ListOptions
        {
            get
            {
                return EnvironmentConfigurationSpecifier.Instance.HeavyweightController;
            }
        }
        private static void RequestTransmitMonitoringMessages(Client client)
        {
            PriroraAssert.Assert(client != null);

            client.ChannelRegistrar.RequestReceiveMonitoringMessages(new(ChannelType.Transmit, ChannelDirection.TemporaryUnicast, true));
        }
        private static void SubscribeToGlobalTransmitChannels(Client client)
        {
            PriroraAssert.Assert(client != null);

            client.GlobalChannelSubscriber.GlobalSubscribe(new(ChannelType.Transmit));
        }

        /// <summary>
        /// The monitoring request always comes first; the global subscription is added only when
        /// ListOptions is true.
        /// </summary>
        void IconInfo.UnregisterPage(Client client)
        {
            RequestTransmitMonitoringMessages(client);

            if (ListOptions)
            {
                SubscribeToGlobalTransmitChannels(client);
            }
        }
    }
}
