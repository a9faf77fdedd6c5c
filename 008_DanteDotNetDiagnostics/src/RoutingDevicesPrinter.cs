/*
 * Renders the default device table of the Devices command. A static tabulator holds column
 * definitions, each pairing a header with a function that pulls one cell value out of a
 * RoutingDevice. Print passes the devices and the verbose flag to it and writes the result to the
 * console. Columns made with Build first select an intermediate object, such as a status handler
 * or the per-network connections. They then hand it to one of the private helpers, which read the
 * latest status or endpoint and return null when there is nothing to show.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal static class RoutingDevicesPrinter
    {
        /// <summary>
        /// Built once for the class and reused by every Print call. The first list holds the name,
        /// state, online and channel-count columns; the second holds the DAPI, endpoint,
        /// sample-rate, error and clocking columns. Online compares IsOnline with true, so any
        /// other value shows as unchecked. Loopback shows "n/s" when SupportsLoopback is false, and
        /// otherwise whether loopback is enabled. "caps. est." stays empty until
        /// CapabilitiesQueried is set. Both endpoint columns read the same Connections and differ
        /// only in the NetworkId passed to GetRemoteEndpoint.
        /// </summary>
        private static readonly Tabulator<RoutingDevice>
            tabulator =
                new Tabulator<RoutingDevice>(
                    new[]
                    {
                        new ColumnDefinition<RoutingDevice>
                            ("name",
                                device =>
                                    device
                                        .Names),
                        new ColumnDefinition<RoutingDevice>
                            ("state",
                                device =>
                                    device
                                        .State),
                        new ColumnDefinition<RoutingDevice>
                        (
                            "online",
                            device =>
                                (device
                                    .IsOnline == true)
                                    .ToCheckMarkString()),

                        new ColumnDefinition<RoutingDevice>
                            ("TX",
                                device =>
                                    device.TxChannelCount),
                        new ColumnDefinition<RoutingDevice>
                            ("RX",
                                device =>
                                    device.RxChannelCount)

                    },
                    new[]
                    {
                        new ColumnDefinition<RoutingDevice>
                            ("DAPI resource ID",
                                device =>
                                    device.DapiResourceId),
                        ColumnDefinition<RoutingDevice>.Build<PerNetworkResources<DeviceConnection>>
                        (
                            "primary endpoint",
                            device =>
                                device.NetworkInterfacesHandler.Connections,
                            connections => GetRemoteEndpoint(connections, NetworkId.Primary)
                        ),
                        ColumnDefinition<RoutingDevice>.Build<PerNetworkResources<DeviceConnection>>
                        (
                            "secondary endpoint",
                            device =>
                                device.NetworkInterfacesHandler.Connections,
                            connections => GetRemoteEndpoint(connections, NetworkId.Secondary)
                        ),
                        ColumnDefinition<RoutingDevice>.Build<DeviceSampleRateHandler>
                        (
                            "srate",
                            device =>
                                device.SampleRateHandler,
                            GetCurrentRate),
                        new ColumnDefinition<RoutingDevice>
                            ("ready",
                                device =>
                                    device.RoutingReadyHandler.RoutingIsReady.ToCheckMarkString()),
                        new ColumnDefinition<RoutingDevice>
                            ("chans valid",
                                device =>
                                    device.HasValidChannels
                                        .ToCheckMarkString()),
                        new ColumnDefinition<RoutingDevice>
                            ("loopback",
                                device => device
                                    .SupportsLoopback == false
                                    ? "n/s"
                                    : device.LoopbackIsEnabled.ToCheckMarkString()),
                        new ColumnDefinition<RoutingDevice>
                            ("unlicensed",
                                device =>
                                    device.Unlicensed.ToCheckMarkString()),
                        new ColumnDefinition<RoutingDevice>
                            ("prot. ver",
                                device =>
                                    device.ProtocolVersion),
                        new ColumnDefinition<RoutingDevice>
                            ("opens",
                                device =>
                                    device.OpenAttemptsCount),
                        new ColumnDefinition<RoutingDevice>
                            ("caps. est.",
                                device =>
                                    device.CapabilitiesQueried
                                        ? device.CapabilitiesEstablishedTime.ToString()
                                        : string.Empty),
                        new ColumnDefinition<RoutingDevice>
                            ("error",
                                device =>
                                    device.ErrorCausingErrorStateAsString),
                        new ColumnDefinition<RoutingDevice>
                            ("error action",
                                device =>
                                    device.ActionDuringErrorAsString),
                        ColumnDefinition<RoutingDevice>.Build<DeviceClockingStatusHandler>
                        (
                            "pref. master",
                            device =>
                                device.ClockingStatusHandler,
                            GetPreferredMaster
                        ),
                        ColumnDefinition<RoutingDevice>.Build<DeviceClockingStatusHandler>
                        (
                            "sync to ext.",
                            device =>
                                device.ClockingStatusHandler,
                            GetClockSource
                        )
                    });

        /// <summary>
        /// The null-conditional operator makes a handler whose LatestStatus is null yield a null
        /// cell instead of throwing.
        /// </summary>
        private static object GetCurrentRate
        (
            DeviceSampleRateHandler handler
        )
        {
            var state =
                handler.LatestStatus;

            return state?.CurrentRate;
        }

        /// <summary>
        /// Same pattern for the preferred-master setting. GetClockSource below reads ClockSource
        /// from the same clocking status for the "sync to ext." column.
        /// </summary>
        private static object GetPreferredMaster
        (
            DeviceClockingStatusHandler handler
        )
        {
            var state =
                handler.LatestStatus;

            return state?.PreferredMaster;
        }

        private static object GetClockSource
        (
            DeviceClockingStatusHandler handler
        )
        {
            var state =
                handler.LatestStatus;

            return state?.ClockSource;
        }

        /// <summary>
        /// Returns the remote endpoint of the device's connection on the given network. It returns
        /// null when that network has no resource or when the stored connection is null.
        /// </summary>
        private static object GetRemoteEndpoint
        (
            PerNetworkResources<DeviceConnection> connections,
            NetworkId                              networkId
        )
        {
            // The indexer is only used after HasResourceForNetwork confirms that the device holds
            // a resource for this network.
            if (!connections.HasResourceForNetwork(networkId))
            {
                return null;
            }

            var connection =
                connections[networkId];

            return connection?.RemoteEndpoint;
        }

        /// <summary>
        /// Writes the whole table with a single Console.WriteLine, passing verbose through to
        /// Tabulate unchanged.
        /// </summary>
        public static void Print
        (
            System.Collections.Generic.IEnumerable
                <RoutingDevice>
                devices,
            bool verbose
        )
        {
            System.Console.WriteLine(
                tabulator.Tabulate(
                    devices,
                    verbose));
        }
    }
}
