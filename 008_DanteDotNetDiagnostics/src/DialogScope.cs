/*
 * Prints the general per-device table that the Devices command falls back to when no detail switch
 * is given. A static Tabulator lists identity, state, channel counts, network endpoints, sample
 * rate, readiness, licensing, protocol version, open attempts, capability timing and error
 * columns. Two helpers pull out the nested sample rate and the per-network remote endpoint,
 * returning null when that data is not there. QuoteSolution writes the tabulated text to the
 * console.
 */
using System;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal static class DialogScope
    {
        /// <summary>
        /// The first array holds name, state, online, TX and RX, and the second holds the remaining
        /// columns. A device whose IsOnline is null is shown as not online. Loopback shows n/s when
        /// the device does not support it, instead of an enabled mark.
        /// </summary>
        private static readonly Tabulator<RoutingDevice>
            deviceTable =
                new Tabulator<RoutingDevice>(
                    new[]
                    {
                        new ColumnDefinition<RoutingDevice>("name", device => device.Names),
                        new ColumnDefinition<RoutingDevice>("state", device => device.State),
                        new ColumnDefinition<RoutingDevice>(
                            "online", device => (device.IsOnline ?? false).ToCheckMarkString()),
                        new ColumnDefinition<RoutingDevice>("TX", device => device.TxChannelCount),
                        new ColumnDefinition<RoutingDevice>("RX", device => device.RxChannelCount)
                    },
                    new[]
                    {
                        ColumnDefinition<RoutingDevice>.Build(
                            "primary endpoint",
                            device => device.NetworkInterfacesHandler.Connections,
                            connections => GetRemoteEndpoint(connections, NetworkId.Primary),
                            null),
                        ColumnDefinition<RoutingDevice>.Build(
                            "secondary endpoint",
                            device => device.NetworkInterfacesHandler.Connections,
                            connections => GetRemoteEndpoint(connections, NetworkId.Secondary),
                            null),
                        ColumnDefinition<RoutingDevice>.Build(
                            "srate", device => device.SampleRateHandler, GetCurrentRate, null),
                        new ColumnDefinition<RoutingDevice>(
                            "ready", device => device.RoutingReadyHandler.RoutingIsReady.ToCheckMarkString()),
                        new ColumnDefinition<RoutingDevice>(
                            "chans valid", device => device.HasValidChannels.ToCheckMarkString()),
                        new ColumnDefinition<RoutingDevice>(
                            "loopback",
                            device =>
                                device.SupportsLoopback
                                    ? device.LoopbackIsEnabled.ToCheckMarkString()
                                    : "n/s"),
                        new ColumnDefinition<RoutingDevice>(
                            "unlicensed", device => device.Unlicensed.ToCheckMarkString()),
                        new ColumnDefinition<RoutingDevice>("prot. ver", device => device.ProtocolVersion),
                        new ColumnDefinition<RoutingDevice>(
                            "opens", device => device.OpenAttemptsCount),
                        new ColumnDefinition<RoutingDevice>(
                            "caps. est.",
                            device =>
                                device.CapabilitiesQueried ? device.CapabilitiesEstablishedTime.ToString() : string.Empty),
                        new ColumnDefinition<RoutingDevice>(
                            "error", device => device.ErrorCausingErrorState),
                        new ColumnDefinition<RoutingDevice>(
                            "error action", device => device.LastActionInErrorState)
                    });

        /// <summary>
        /// Reads the status through the handler rather than being given LatestStatus directly, so a
        /// device that has no status yet yields null instead of a CurrentRate.
        /// </summary>
        private static object GetCurrentRate(DeviceSampleRateHandler handler)
        {
            var status = handler.LatestStatus;
            if (status == null)
                return null;

            return status.CurrentRate;
        }

        /// <summary>
        /// Returns null both when the collection has no resource for that network and when the
        /// stored connection is null; otherwise it returns the connection's RemoteEndpoint. The
        /// HasResourceForNetwork check comes before the indexer, so the indexer is only reached for
        /// a network the collection reports.
        /// </summary>
        private static object GetRemoteEndpoint(PerNetworkResources<DeviceConnection> connections, NetworkId network)
        {
            if (!connections.HasResourceForNetwork(network))
                return null;

            var deviceConnection = connections[network];

            if (deviceConnection == null)
                return null;

            return deviceConnection.RemoteEndpoint;
        }

        /// <summary>
        /// Called by the Devices command with the already filtered array; the verbose flag goes
        /// straight to Tabulate.
        /// </summary>
        public static void QuoteSolution(System.Collections.Generic.IEnumerable<RoutingDevice> devices, bool verbose)
        {
            Console.WriteLine(deviceTable.Tabulate(devices, verbose));
        }
    }
}
