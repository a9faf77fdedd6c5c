/*
 * Prints the network connections of routing devices as a table. The array overload prints each
 * device in turn. The device overload writes a header and then passes the values of its
 * NetworkInterfacesHandler.Connections to the enumerable overload, which tabulates them. Two
 * column sets are given to the tabulator: endpoint and interface status flags first, then
 * addressing, link speed, local adapter and endpoint staleness. The verbose flag is passed
 * straight to Tabulate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.Routing;

namespace PRIRORA.DanteDotNet.Diagnostics.Routing
{
    public static class DeviceConnectionsPrinter
    {
        /// <summary>
        /// The first array holds endpoint, up and static. The second holds address, netmask,
        /// gateway, speed, local adapter and stale endpoint.
        /// </summary>
        private static readonly Tabulator<DeviceConnection> Tabulator =
            new Tabulator<DeviceConnection>(new ColumnDefinition<DeviceConnection>[]
                {
                    ColumnDefinition<DeviceConnection>.Build("endpoint",
                        connection => connection.RemoteEndpoint, endpoint => endpoint),
                    ColumnDefinition<DeviceConnection>.Build("up",
                        connection => connection.RemoteInterfaceStatus,
                        status => status.IsUp.ToCheckMarkString()),
                    ColumnDefinition<DeviceConnection>.Build("static",
                        connection => connection.RemoteInterfaceStatus,
                        status => status.IsStatic.ToCheckMarkString())
                },
                new ColumnDefinition<DeviceConnection>[]
                {
                    ColumnDefinition<DeviceConnection>.Build("address",
                        connection => connection.RemoteInterfaceStatus,
                        status => status.IpAddress),
                    ColumnDefinition<DeviceConnection>.Build("netmask",
                        connection => connection.RemoteInterfaceStatus,
                        status => status.NetMask),
                    ColumnDefinition<DeviceConnection>.Build("gateway",
                        connection => connection.RemoteInterfaceStatus,
                        status => status.Gateway),
                    ColumnDefinition<DeviceConnection>.Build("speed (Mbps)",
                        connection => connection.RemoteInterfaceStatus,
                        status => status.LinkSpeedMbps),
                    new ColumnDefinition<DeviceConnection>("local adapter",
                        connection => connection.LocalHostInterfaceName),
                    new ColumnDefinition<DeviceConnection>("endpoint stale",
                        connection => connection.RemoteEndpointIsStale.ToCheckMarkString())
                });

        public static void Print(IEnumerable<DeviceConnection> deviceConnections, bool verbose)
        {
            Console.WriteLine(Tabulator.Tabulate(deviceConnections, verbose));
        }

        public static void Print(RoutingDevice device, bool verbose)
        {
            // The header names the device through its Names value before its table is printed.
            Console.WriteLine(@"Connections of ""{0}"":", device.Names);
            // Connections yields key/value pairs; only the values become rows and the keys are
            // dropped.
            Print(device.NetworkInterfacesHandler.Connections.Select(pair => pair.Value), verbose);
        }

        /// <summary>
        /// Devices are printed in array order, each with its own header and table.
        /// </summary>
        public static void Print(RoutingDevice[] devices, bool verbose)
        {
            foreach (RoutingDevice device in devices)
            {
                Print(device, verbose);
            }
        }
    }
}
