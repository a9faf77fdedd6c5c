/*
 * Prints a legend, then one table row per device showing its names, state, online flag, whether
 * all of its status handlers have received status, and one column for each handler type in a fixed
 * map. Each handler column finds the device's handler of that type and shows its received flag
 * with the number of query attempts, or a blank cell if the device has no such handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Displays the status of the status handlers for each device.
    /// </summary>
    internal static class QueryStatusPrinter
    {
        #region Private Fields

        /// <summary>
        /// Column label mapped to handler type; a Dictionary enumerates Keys and Values in matching
        /// order, so one index pairs a header with its type.
        /// </summary>
        private static readonly Dictionary<string, Type> statusHandlerTypes = new Dictionary<string, Type>
        {
            { "Network Int", typeof(DeviceNetworkInterfacesHandler) },
            { "Manufacturer Ver", typeof(DeviceManufacturerVersionsHandler) },
            { "Routing Ready", typeof(DeviceRoutingReadyHandler) },
            { "Sample Rate", typeof(DeviceSampleRateHandler) },
            { "Switch Vlan", typeof(DeviceSwitchVlanConfigHandler) }
        };

        #endregion Private Fields

        #region Internal Methods

        public static void Print(IEnumerable<RoutingDevice> devices, bool tabulateOption)
        {
            Console.WriteLine("Displaying Status Handler states for each device...");
            Console.WriteLine();
            Console.WriteLine("'" + true.ToCheckMarkString() + "' = Has successfully received status.");
            Console.WriteLine("(##) = Number of query attempts.");
            Console.WriteLine();

            List<ColumnDefinition<RoutingDevice>> headerList = new List<ColumnDefinition<RoutingDevice>>();
            for (int idx = 0; idx < statusHandlerTypes.Count; idx++)
            {
                // The copy gives each lambda its own index; the for variable is shared, and the
                // lambdas run later during tabulation, when idx would equal Count and ElementAt
                // would throw.
                int localStatusIndex = idx;

                headerList.Add(new ColumnDefinition<RoutingDevice>(statusHandlerTypes.Keys.ElementAt(localStatusIndex),
                    p =>
                    {
                        Type type = statusHandlerTypes.Values.ElementAt(localStatusIndex);

                        // IsInstanceOfType also matches subclasses, and the first matching handler
                        // wins.
                        IDeviceStatusHandler handler = p.StatusHandlers.FirstOrDefault(s => type.IsInstanceOfType(s));

                        return handler != null ? handler.HasReceivedStatus.ToCheckMarkString() + " (" + handler.StatusQueryAttempts + ")" : "";
                    }));
            }

            // The fixed columns come first, followed by the handler columns; a null IsOnline is
            // shown as not online.
            Console.WriteLine(new Tabulator<RoutingDevice>(
                new ColumnDefinition<RoutingDevice>[]
                {
                    new ColumnDefinition<RoutingDevice>("name", p => p.Names),
                    new ColumnDefinition<RoutingDevice>("state", p => p.State),
                    new ColumnDefinition<RoutingDevice>("online", p => p.IsOnline.HasValue ? p.IsOnline.Value.ToCheckMarkString() : false.ToCheckMarkString()),
                    new ColumnDefinition<RoutingDevice>("complete", p => p.StatusHandlers.All(h => h.HasReceivedStatus).ToCheckMarkString())
                },
                headerList.ToArray()).Tabulate(devices, tabulateOption));
        }

        #endregion Internal Methods
    }
}
