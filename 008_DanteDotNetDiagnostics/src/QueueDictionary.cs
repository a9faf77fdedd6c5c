/*
 * Prints one console table of devices showing, for each status handler type in a fixed dictionary,
 * whether the device's handler of that type has received status and how many query attempts it
 * made. DisplayStatus builds one column per dictionary entry, and each column calls ColSchema to
 * find the matching handler on the device by type. Fixed name, state, online and complete columns
 * come before these in the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    // displays which status handlers have responded to queries for the list of devices
    internal static class QueueDictionary
    {
        // maps column labels to the status handler types that retrieve device state data
        private static readonly Dictionary<string, Type> StatusHandlerDictionary = new Dictionary<string, Type>
        {
            {"Network Int", typeof(DeviceNetworkInterfacesHandler) },
            {"Manufacturer Ver" , typeof(DeviceManufacturerVersionsHandler) },
            {"Routing Ready" , typeof(DeviceRoutingReadyHandler) },
            {"Sample Rate" , typeof(DeviceSampleRateHandler) },
            {"Switch Vlan", typeof(DeviceSwitchVlanConfigHandler) }
        };

        /// <summary>
        /// The complete column uses All over StatusHandlers, which yields true for a device that
        /// has no handlers at all.
        /// </summary>
        public static void DisplayStatus(IEnumerable<RoutingDevice> devices, bool containerHeader)
        {
            Console.WriteLine("Displaying Status Handler states for each device...");
            Console.WriteLine();
            Console.WriteLine("'" + true.ToCheckMarkString() + "' = Has successfully received status.");
            Console.WriteLine("(##) = Number of query attempts.");
            Console.WriteLine();

            List<ColumnDefinition<RoutingDevice>> deviceColumns = new List<ColumnDefinition<RoutingDevice>>();

            for (var i = 0; i < StatusHandlerDictionary.Count; i++)
            {
                // Copying i gives each lambda its own index; capturing the shared loop variable
                // would leave every column reading the final value of i, which is past the end.
                var locali = i;
                // Keys and Values of the same unmodified Dictionary enumerate in matching order,
                // so ElementAt with one index pairs each label with its handler type.
                deviceColumns.Add(new ColumnDefinition<RoutingDevice>(StatusHandlerDictionary.Keys.ElementAt(locali),
                    color => ColSchema(StatusHandlerDictionary.Values.ElementAt(locali), color)));
            }

            //Which status handlers have been queried & are complete
            Console.WriteLine(new Tabulator<RoutingDevice>(
                new ColumnDefinition<RoutingDevice>("name", col => col.Names),
                new ColumnDefinition<RoutingDevice>("state", col => col.State),
                new ColumnDefinition<RoutingDevice>("online", col => col.IsOnline.GetValueOrDefault().ToCheckMarkString()),
                new ColumnDefinition<RoutingDevice>("complete", col => col.StatusHandlers.All(status => status.HasReceivedStatus).ToCheckMarkString()),
                deviceColumns.ToArray()).Tabulate(devices, containerHeader));
        }

        private static object ColSchema(Type type, RoutingDevice routingDevice)
        {
            // Takes the first handler that is an instance of the type, so an instance of a
            // subclass also matches.
            IDeviceStatusHandler handlerChoice = routingDevice.StatusHandlers.FirstOrDefault(handler => type.IsInstanceOfType(handler));
            if (handlerChoice != null)
                return $"{handlerChoice.HasReceivedStatus.ToCheckMarkString()} ({handlerChoice.StatusQueryAttempts})";
            // A device without a handler of that type gets an empty cell instead of a status and
            // attempt count.
            return "";
        }
    }
}
