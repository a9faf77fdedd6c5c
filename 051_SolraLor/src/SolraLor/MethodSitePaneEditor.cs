/*
 * Provides the PAIRaffinity command, which prints the source and destination address pairs
 * registered in the domain affinity registry as a table. The constructor builds one Tabulator with
 * two address columns and a second set of two name columns whose values come from domain lookups;
 * the verbose switch is passed to Tabulate together with the rows. An optional address filter
 * narrows the rows to pairs where either end equals or is nested by it.
 */
using PRIRORA.CmdInterp;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;


namespace SolraLor
{
    internal sealed class MethodSitePaneEditor
    {
        private readonly NetManager netManager;

        internal MethodSitePaneEditor( NetManager netManager ) {
            this.netManager = netManager;

            // The name columns call back into this instance, so netManager is assigned first,
            // before any Tabulate call can use it.
            tabulator = new Tabulator<KeyValuePair<Address, Address>>(
                new[] {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source",
                        c => c.Key),
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Dest",
                        c => c.Value)
                },
                new[] {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source name",
                        c => GetSourceName(c)),
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Dest name", c => GetDestName(c))
                });
        }

        /// <summary>
        /// Each read of this property builds a fresh Cmd object.
        /// </summary>
        public CmdBase DeployDeployment => new Cmd("PAIRaffinity", "Get the address of the domain which is paired " +
                                                                   "to that of the supplied address.", ExecutePairAffinity,
            new OptionalArgument(AddressFilterArgument, "Only include addresses that equal or are nested by the " +
                                                                  "provided address"),
            new SwitchArgument('v', VerboseArgument, "Print verbose information."));

        private void ExecutePairAffinity( UserArgumentValues args ) {
            var pairs = netManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();

            var verbose = args.ArgumentIsPresent(VerboseArgument);

            // A filter that is present but fails to parse falls to the else branch, so the user
            // gets every pair rather than an error.
            if (args.GetValueForArgument(AddressFilterArgument, out string addressString) &&
                Address.TryParse(addressString, out var filterAddress)) {
                Console.WriteLine("Printing all registered pairs which include " +
                                  $"addresses equalled or nested by {filterAddress}");

                // A pair is kept if either its source or its destination matches, so one filter
                // selects pairs from both sides.
                PrintPairs(pairs.Where(p => filterAddress.EqualsOrNests(p.Key) || filterAddress.EqualsOrNests(p.Value)).ToArray(), verbose);
            }
            else {
                Console.WriteLine("Printing all registered pairs:");
                PrintPairs(pairs, verbose);
            }

        }

        private void PrintPairs( IEnumerable<KeyValuePair<Address, Address>> pairs, bool verbose ) { Console.WriteLine(tabulator.Tabulate(pairs, verbose)); }

        /// <summary>
        /// Returns null through the null-conditional call when no domain is found at the source
        /// address.
        /// </summary>
        private object GetSourceName( KeyValuePair<Address, Address> pair ) { return netManager.Domains.Lookup(pair.Key)?.ToString(); }

        /// <summary>
        /// Same lookup as GetSourceName, but for the destination address.
        /// </summary>
        private object GetDestName( KeyValuePair<Address, Address> pair ) { return netManager.Domains.Lookup(pair.Value)?.ToString(); }


        private const string VerboseArgument = "Verbose";

        private const string AddressFilterArgument = "AddressFilter";

        private readonly Tabulator<KeyValuePair<Address, Address>> tabulator;
    }
}
