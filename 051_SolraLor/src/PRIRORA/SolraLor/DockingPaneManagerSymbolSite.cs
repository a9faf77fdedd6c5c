/*
 * Provides the PAIRaffinity command, which prints the source and destination address pairs
 * registered in the affinity registry of the given NetManager's domains. The constructor sets up a
 * table with the two address columns and a second set of columns holding the domain name found at
 * each end. The verbose switch is passed to the tabulator along with the rows. An optional address
 * filter narrows the rows to pairs where either side is equal to or nested by that address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor
{
    internal sealed class DockingPaneManagerSymbolSite
    {
        private const string Verbose = "Verbose";
        private const string AddressFilter = "AddressFilter";
        private readonly NetManager _netManager;
        private readonly Tabulator<KeyValuePair<Address, Address>> _tabulator;

        internal DockingPaneManagerSymbolSite(NetManager netManager)
        {
            _netManager = netManager;
            _tabulator = new Tabulator<KeyValuePair<Address, Address>>(
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Source", keyValuePair => keyValuePair.Key),
                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Dest", keyValuePair => keyValuePair.Value),
                },
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Source name", keyValuePair => LookupSourceName(keyValuePair)),
                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Dest name", keyValuePair => LookupDestName(keyValuePair)),
                });
        }

        /// <summary>
        /// Each read of this property builds and returns a separate Cmd object.
        /// </summary>
        public CmdBase DisconnectBitmap => new Cmd(
            "PAIRaffinity",
            "Get the address of the domain which is paired to that of the supplied address.",
            PrintAffinityPairs,
            new OptionalArgument(AddressFilter,
                "Only include addresses that equal or are nested by the provided address"),
            new SwitchArgument('v', Verbose, "Print verbose information."));

        private void PrintAffinityPairs(UserArgumentValues arguments)
        {
            var nestingAddress = default(Address);
            // The registered pairs are copied into an array once, so either branch prints from the
            // same snapshot.
            var all = _netManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();

            var verbose = arguments.ArgumentIsPresent(Verbose);
            // hasAddress is true only when the filter was supplied and it parsed. A filter that is
            // supplied but does not parse falls through to printing every pair, with no message
            // about the filter.
            var hasAddress = arguments.GetValueForArgument(AddressFilter, out var filterAddress)
             && Address.TryParse(filterAddress, out nestingAddress);
            if (hasAddress)
            {
                Console.WriteLine("Printing all registered pairs which include addresses equalled or nested by {0}", nestingAddress);
                // A pair is kept if either end matches. For example, a filter that nests only the
                // source of a pair still keeps that pair, wherever its destination lies.
                PrintPairs(all.Where(pair => nestingAddress.EqualsOrNests(pair.Key) || nestingAddress.EqualsOrNests(pair.Value)).ToArray(), verbose);
            }
            else
            {
                Console.WriteLine("Printing all registered pairs:");
                PrintPairs(all, verbose);
            }
        }

        private void PrintPairs(IEnumerable<KeyValuePair<Address, Address>> pairs, bool verbose)
        {
            Console.WriteLine(_tabulator.Tabulate(pairs, verbose));
        }

        /// <summary>
        /// The null-conditional ToString makes this return null when the lookup for the source
        /// address yields null, instead of throwing.
        /// </summary>
        private object LookupSourceName(KeyValuePair<Address, Address> pair)
        {
            return _netManager.Domains.Lookup(pair.Key)?.ToString();
        }

        private object LookupDestName(KeyValuePair<Address, Address> pair)
        {
            return _netManager.Domains.Lookup(pair.Value)?.ToString();
        }
    }
}
