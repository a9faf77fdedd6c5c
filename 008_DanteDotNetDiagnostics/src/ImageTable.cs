/*
 * Prints a list of client subscriptions to the console as a table. SubscriptionTable is a static
 * Tabulator that defines one column for each field shown: device, channel, receive status,
 * validity, instance id, the networks where the subscription is available, and its local
 * addresses. GetNetworkIds turns the address mask into the network ids used in the availability
 * column. AddWindow prints the count and then the rows, grouped by device and ordered by channel
 * within each device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics {
    internal sealed class ImageTable {
        /// <summary>
        /// The last two columns both read Addresses. One formats the mask as network ids, and the
        /// other lists the address entries themselves.
        /// </summary>
        private static readonly Tabulator<ClientSubscription> SubscriptionTable =
            new Tabulator<ClientSubscription>(
                new ColumnDefinition<ClientSubscription>(
                    "device",
                    column => column.DeviceName),
                new ColumnDefinition<ClientSubscription>(
                    "channel",
                    column => column.Channel),
                new ColumnDefinition<ClientSubscription>(
                    "status",
                    column => column.RxStatus),
                new ColumnDefinition<ClientSubscription>(
                    "valid",
                    column => column.IsValid.ToCheckMarkString()),
                new ColumnDefinition<ClientSubscription>(
                    "inst. id",
                    column => column.InstanceId),
                ColumnDefinition<ClientSubscription>.Build(
                    "availability",
                    column => column.Addresses,
                    addresses => GetNetworkIds (addresses).AsString (false, false, " "),
                    null),
                ColumnDefinition<ClientSubscription>.Build (
                    "local addresses",
                    column => column.Addresses,
                    addresses => addresses.Addresses.AsString (false, true, " "),
                    null));

        /// <summary>
        /// Example: mask 3 yields One and then Two, mask 2 yields only Two, and mask 0 yields
        /// nothing, which leaves the cell empty. Bits above the lowest two are ignored.
        /// </summary>
        private static IEnumerable<NetworkId> GetNetworkIds(MultiNetworkEndpoint addresses) {
            // return NetworkIds that are contained in addresses.Mask
            if ((addresses.Mask & 1) != 0)
                yield return NetworkId.One;
            if ((addresses.Mask & 2) != 0)
                yield return NetworkId.Two;
        }

        public static void AddWindow (ClientSubscription[] subscriptions) {
            // The array must not be null, because Length is read before any other check.
            int count = subscriptions.Length;
            // An empty array prints a message in place of an empty table.
            if (count == 0) {
                Console.WriteLine ("No client subscriptions.");
                return;
            }
            Console.WriteLine ("Client subscriptions (count: {0}):", count);
            // GroupBy keeps the devices in the order in which each device name first appears, so
            // devices are not sorted. Example: rows for B, A, B print as both B rows and then the
            // A row. Within each device, OrderBy sorts by channel and keeps equal channels in
            // their input order.
            Console.WriteLine (SubscriptionTable.Tabulate (subscriptions.GroupBy (
                client => client.DeviceName)
                                           .SelectMany (group => group.OrderBy (client => client.Channel)),
                                           false));
        }
    }
}
