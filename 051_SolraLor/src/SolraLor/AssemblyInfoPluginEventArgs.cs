/*
 * Provides the PAIRaffinity command, which prints the address pairs registered in the domain
 * affinity registry as a table. Execute takes a snapshot of the registered pairs and, if a filter
 * address is given and parses, keeps only the pairs where either side equals or is nested by it.
 * The tabulator is set up once in the constructor with address columns and name columns. For each
 * row, the name columns call back into the NetManager's domain lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal sealed class AssemblyInfoPluginEventArgs
    {
        private const string VerboseArgument = "Verbose";
        private const string AddressFilterArgument = "AddressFilter";

        /// <summary>
        /// Injected through the constructor, unlike the label commands that use a singleton; the
        /// same manager serves both the pair listing and the name lookups.
        /// </summary>
        private readonly NetManager netManager;
        private readonly Tabulator<KeyValuePair<Address, Address>> tabulator;

        internal AssemblyInfoPluginEventArgs(NetManager netManager)
        {
            this.netManager = netManager;

            // The first column set holds the raw Source and Dest addresses, and the second
            // resolves names for each row through GetSourceName and GetDestName; the verbose flag
            // is passed to Tabulate with both sets.
            tabulator = new Tabulator<KeyValuePair<Address, Address>>(
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source",
                        keyValuePair => keyValuePair.Key),
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Dest",
                        keyValuePair => keyValuePair.Value)
                },
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source name",
                        GetSourceName),
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Dest name",
                        GetDestName)
                });
        }

        /// <summary>
        /// A fresh Cmd is built every time this property is read; the filter argument is optional
        /// and -v is a switch.
        /// </summary>
        public CmdBase FormatPciture =>
            new Cmd("PAIRaffinity", "Get the address of the domain which is paired to that of the supplied address.", Execute, new OptionalArgument(AddressFilterArgument, "Only include addresses that equal or are nested by the provided address"),
                new SwitchArgument('v', VerboseArgument, "Print verbose information."));

        private void Execute(UserArgumentValues arguments)
        {
            // The filter object holds the parsed address in a public field, so Address.TryParse
            // can write straight into it through out.
            var filter = new AddressFilter();

            // ToArray takes a single snapshot of the registry, so filtering and printing both work
            // on the same set of pairs.
            var pairs = netManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();
            
            var verbose = arguments.ArgumentIsPresent(VerboseArgument);

            // If the filter argument is missing, or present but not parseable as an Address, the
            // else branch runs and every pair is printed.
            if (arguments.GetValueForArgument(AddressFilterArgument, out var filterText) &&
                Address.TryParse(filterText, out filter.FilterAddress))
            {
                Console.WriteLine("Printing all registered pairs which include addresses equalled or nested by {0}", filter.FilterAddress);
              
                PrintPairs(pairs.Where(filter.Matches).ToArray(), verbose);
            }
            else
            {
                Console.WriteLine("Printing all registered pairs:");
                PrintPairs(pairs, verbose);
            }
        }

        private void PrintPairs(IEnumerable<KeyValuePair<Address, Address>> pairs, bool verbose)
        {
            Console.WriteLine(tabulator.Tabulate(pairs, verbose));
        }

        /// <summary>
        /// The null-conditional returns null for the cell when Lookup finds no domain for the
        /// source address.
        /// </summary>
        private object GetSourceName(KeyValuePair<Address, Address> pair)
        {
            return netManager.Domains.Lookup(pair.Key)?.ToString();
        }
        
        private object GetDestName(KeyValuePair<Address, Address> pair)
        {
            return netManager.Domains.Lookup(pair.Value)?.ToString();
        }

        /// <summary>
        /// Wraps the filter address so that Matches can be passed directly to Where as a method
        /// group.
        /// </summary>
        private sealed class AddressFilter
        {
            public Address FilterAddress;

            internal bool Matches(KeyValuePair<Address, Address> pair)
            {
                // A pair is kept when either end matches, so a pair whose source lies under the
                // filter but whose dest does not still appears.
                return FilterAddress.EqualsOrNests(pair.Key) ||
                       FilterAddress.EqualsOrNests(pair.Value);
            }
        }
    }
}
