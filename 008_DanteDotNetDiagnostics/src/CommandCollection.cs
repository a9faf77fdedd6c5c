/*
 * Prints a wide diagnostic table of routing devices to the console. A static Tabulator holds two
 * column groups. The first covers identity, online state, device state and channel counts. The
 * second covers resource ID, per-network endpoints, sample rate, readiness, feature flags,
 * licensing, open attempts, capability time, error details and clocking. Most columns read
 * RoutingDevice properties directly, while the private helpers take a handler or per-network
 * collection and return null when its status or connection is missing. BatchBuildServer tabulates
 * the given devices, with a heading if asked, and writes the result in one call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DanteFacade.Routing;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal static class CommandCollection
    {
        /// <summary>
        /// Returns null while LatestStatus is null. The as object cast boxes CurrentRate so that
        /// both branches of the conditional share the type object.
        /// </summary>
        private static object GetCurrentRate(DeviceSampleRateHandler device)
        {
            var sampleRateStatus = device.LatestStatus;

            return (sampleRateStatus == null) ? null : sampleRateStatus.CurrentRate as object;
        }

        /// <summary>
        /// Follows the same null-or-boxed pattern as GetCurrentRate, for the clocking status's
        /// preferred master.
        /// </summary>
        private static object GetPreferredMaster(DeviceClockingStatusHandler device)
        {
            var status = device.LatestStatus;

            return (status == null) ? null : status.PreferredMaster as object;
        }

        /// <summary>
        /// Backs the sync to ext. column with the clocking status's ClockSource, or with null when
        /// there is no status.
        /// </summary>
        private static object GetClockSource(DeviceClockingStatusHandler device)
        {
            var status = device.LatestStatus;

            return (status == null) ? null : status.ClockSource as object;
        }

        /// <summary>
        /// The HasResourceForNetwork check comes before the indexer, so a network the device has no
        /// entry for yields null rather than being indexed. A present but null connection also
        /// yields null. For a device with only a primary entry, pri endpoint shows its
        /// RemoteEndpoint and sec endpoint shows null.
        /// </summary>
        private static object GetRemoteEndpoint(PerNetworkResources<DeviceConnection> connections, NetworkId network)
        {
            if (!connections.HasResourceForNetwork(network))
            {
                return null;
            }

            var connection = connections[network];

            return (connection == null) ? null : connection.RemoteEndpoint as object;
        }

        /// <summary>
        /// Flags are shown through ToYNString. Loopback and RTP show n/s when the device lacks
        /// support, and show the enabled flag otherwise. Caps. est. shows the established time in
        /// the current culture only once CapabilitiesQueried is true, and an empty cell before
        /// that.
        /// </summary>
        private static readonly Tabulator<RoutingDevice> __TheFormatter = new Tabulator<RoutingDevice>(
            // info
            new ColumnDefinition<RoutingDevice>[]
            {
                new ColumnDefinition<RoutingDevice>("name", d => d.Names),
                new ColumnDefinition<RoutingDevice>("online", d => d.IsOnline.ToYNString()),
                new ColumnDefinition<RoutingDevice>("state", d => d.State),
                new ColumnDefinition<RoutingDevice>("TX", d => d.TxChannelCount),
                new ColumnDefinition<RoutingDevice>("RX", d => d.RxChannelCount)
            },

            // device info
            new ColumnDefinition<RoutingDevice>[]
            {
                new ColumnDefinition<RoutingDevice>("DAPI resource ID", d => d.DapiResourceId),
                ColumnDefinition<RoutingDevice>.Build<PerNetworkResources<DeviceConnection>>(
                    "pri endpoint",
                    d => d.NetworkInterfacesHandler.Connections,
                    c => GetRemoteEndpoint(c, NetworkId.Primary)),
                ColumnDefinition<RoutingDevice>.Build<PerNetworkResources<DeviceConnection>>(
                    "sec endpoint",
                    d => d.NetworkInterfacesHandler.Connections,
                    c => GetRemoteEndpoint(c, NetworkId.Secondary)),
                ColumnDefinition<RoutingDevice>.Build<DeviceSampleRateHandler>(
                    "sample rate",
                    d => d.SampleRateHandler,
                    GetCurrentRate),
                new ColumnDefinition<RoutingDevice>(
                    "ready",
                    d => d.RoutingReadyHandler.RoutingIsReady.ToYNString()),
                new ColumnDefinition<RoutingDevice>(
                    "chans valid",
                    d => d.HasValidChannels.ToYNString()),
                new ColumnDefinition<RoutingDevice>(
                    "loopback",
                    d => d.SupportsLoopback ? d.LoopbackIsEnabled.ToYNString() : "n/s"),
                new ColumnDefinition<RoutingDevice>(
                    "RTP",
                    d => d.SupportsRtp ? d.RtpIsEnabled.ToYNString() : "n/s"),
                new ColumnDefinition<RoutingDevice>("unlicensed", d => d.Unlicensed.ToYNString()),
                new ColumnDefinition<RoutingDevice>("proto. ver", d => d.ProtocolVersion),
                new ColumnDefinition<RoutingDevice>("opens", d => d.OpenAttemptsCount),
                new ColumnDefinition<RoutingDevice>(
                    "caps. est.",
                    d => d.CapabilitiesQueried
                        ? d.CapabilitiesEstablishedTime.ToString(CultureInfo.CurrentCulture)
                        : string.Empty),
                new ColumnDefinition<RoutingDevice>("error", d => d.ErrorCausingErrorStateAsString),
                new ColumnDefinition<RoutingDevice>("error action", d => d.ActionDuringErrorAsString),
                ColumnDefinition<RoutingDevice>.Build<DeviceClockingStatusHandler>(
                    "pref. master",
                    d => d.ClockingStatusHandler,
                    GetPreferredMaster),
                ColumnDefinition<RoutingDevice>.Build<DeviceClockingStatusHandler>(
                    "sync to ext.",
                    d => d.ClockingStatusHandler,
                    GetClockSource)
            });

        /// <summary>
        /// The tableData sequence is handed to Tabulate without a null check here.
        /// </summary>
        public static void BatchBuildServer(
            IEnumerable<RoutingDevice> tableData,
            bool heading)
        {
            Console.WriteLine(__TheFormatter.Tabulate(tableData, heading));
        }
    }
}
