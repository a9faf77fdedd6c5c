/*
 * Prints the ConMon client's subscriptions to the console as a table without headers, showing
 * device, channel, status, validity, instance id, network availability and local addresses. The
 * rows are grouped by device name, and within each device they are ordered by channel. An empty
 * array prints a one-line notice instead of a table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    sealed class SubscriptionsPrinter
    {
        public SubscriptionsPrinter() { }

        /// <summary>
        /// The column layout is built once and shared by every Print call. The last two columns
        /// each format a MultiNetworkEndpoint taken from the subscription's Addresses.
        /// </summary>
        static readonly Tabulator<ClientSubscription> subscriptionTable = new Tabulator<ClientSubscription>(
            new ColumnDefinition<ClientSubscription>( "device" , cell => cell.DeviceName ) ,
            new ColumnDefinition<ClientSubscription>( "channel" , cell => cell.Channel ) ,
            new ColumnDefinition<ClientSubscription>( "status" , cell => cell.RxStatus ) ,
            new ColumnDefinition<ClientSubscription>( "valid" , cell => cell.IsValid.ToCheckMarkString() ) ,
            new ColumnDefinition<ClientSubscription>( "inst. id" , cell => cell.InstanceId ) ,
            ColumnDefinition<ClientSubscription>.Build<MultiNetworkEndpoint>( "availability" , cell => cell.Addresses , 
                 endpoint => AvailableNetworks( endpoint ).AsString( false , false , " " ) , null ) ,
            ColumnDefinition<ClientSubscription>.Build<MultiNetworkEndpoint>( "local addresses" , cell => cell.Addresses ,
                endpoint => endpoint.Addresses.AsString( false , true , " " ) , null ) 
        );

        /// <summary>
        /// Turns the endpoint mask into network ids: bit 0 gives Primary and bit 1 gives Secondary,
        /// and any higher bits are ignored. For example, mask 3 yields both networks, mask 2 yields
        /// only Secondary, and mask 0 yields none.
        /// </summary>
        static IEnumerable<NetworkId> AvailableNetworks( MultiNetworkEndpoint endpoint )
        {
            ushort mask = endpoint.Mask;
            if ((mask & 1) != 0)
                yield return NetworkId.Primary;
            if ((mask & 2) != 0)
                yield return NetworkId.Secondary;
        }
        public static void Print( ClientSubscription[] subscriptions )
        {
            int count = subscriptions.Length;
            if (count == 0 )
            {
                Console.WriteLine( "No client subscriptions." );
                return;
            }
            Console.WriteLine( "Client subscriptions (count: {0}):" , count );
            // GroupBy keeps devices in the order they first appear in the array; only the channels
            // within each device's group are sorted.
            Console.WriteLine( subscriptionTable.Tabulate( subscriptions.GroupBy( cell => cell.DeviceName ).SelectMany( group => group.OrderBy( cell => cell.Channel ) ) , 
                withHeaders: false ) );
        }
    }
}
