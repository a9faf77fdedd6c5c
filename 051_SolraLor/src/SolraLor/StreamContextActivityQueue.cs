/*
 * Defines the PAIRaffinity console command, which prints the source and destination addresses of
 * each pair in the domains' affinity registry. It can narrow the output to pairs that touch a
 * given address. The pairs are copied to an array before filtering and then passed, with the
 * verbose switch, to a tabulator built once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal sealed class StreamContextActivityQueue
    {
        private const string VerboseArgument = "Verbose";
        private const string AddressFilterArgument = "AddressFilter";

        private readonly NetManager netManager;
        private readonly Tabulator<KeyValuePair<Address, Address>> tabulator;
        
        internal StreamContextActivityQueue(NetManager netManager)
        {
            this.netManager = netManager;
            // The address columns and the name columns go in as two separate arrays. The key of
            // each pair is the source and the value is the destination.
            tabulator = new Tabulator<KeyValuePair<Address, Address>>(
                        new []
                        {
                            new ColumnDefinition<KeyValuePair<Address, Address>>("Source", keyValuePair => keyValuePair.Key),
                            new ColumnDefinition<KeyValuePair<Address, Address>>("Dest", keyValuePair => keyValuePair.Value),
                        },
                        new []
                        {
                            new ColumnDefinition<KeyValuePair<Address, Address>>("Source name", GetSourceDomainName),
                            new ColumnDefinition<KeyValuePair<Address, Address>>("Dest name", GetDestDomainName)
                        });
        }
        
        public CmdBase ConnectEmulator
        {
            get
            {
                return new Cmd("PAIRaffinity", "Get the address of the domain which is paired to that of the supplied address.", PrintPairs,
                    new OptionalArgument(AddressFilterArgument, "Only include addresses that equal or are nested by the provided address"),
                    new SwitchArgument('v', VerboseArgument, "Print verbose information."));
            }
        }

        private void PrintPairs(UserArgumentValues arguments)
        {
            var filter = new AddressFilter();
            // ToArray materializes the registry's pairs, so the filter and the print below
            // enumerate one fixed set rather than querying the registry again.
            var pairs = netManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();
            var verbose = arguments.ArgumentIsPresent(VerboseArgument);
            // The filter is used only when the argument was supplied and Address.TryParse accepts
            // it. Otherwise every pair is printed, so an unparsable filter shows the whole
            // registry.
            if (arguments.GetValueForArgument(AddressFilterArgument, out string filterString) && Address.TryParse(filterString, out filter.FilterAddress))
            {
                Console.WriteLine("Printing all registered pairs which include addresses equalled or nested by {0}", filter.FilterAddress);
                Print(pairs.Where(filter.Includes).ToArray(), verbose);
            }
            else
            {
                Console.WriteLine("Printing all registered pairs:");
                Print(pairs, verbose);
            }
        }
        
        private void Print(IEnumerable<KeyValuePair<Address, Address>> pairs, bool verbose)
        {
            Console.WriteLine(tabulator.Tabulate(pairs, verbose));
        }
        
        private object GetSourceDomainName(KeyValuePair<Address, Address> pair)
        {
            // When no domain is found for the address, this returns null instead of throwing.
            return netManager.Domains.Lookup(pair.Key)?.ToString();
        }

        private object GetDestDomainName(KeyValuePair<Address, Address> pair)
        {
            return netManager.Domains.Lookup(pair.Value)?.ToString();
        }

        /// <summary>
        /// Example: if the filter address nests a pair's source but not its destination, Includes
        /// still returns true, because a match on either side is enough.
        /// </summary>
        private sealed class AddressFilter
        {
            public Address FilterAddress;

            internal bool Includes(KeyValuePair<Address, Address> pair)
            {
                return FilterAddress.EqualsOrNests(pair.Key) || FilterAddress.EqualsOrNests(pair.Value);
            }
        }
    }
}
