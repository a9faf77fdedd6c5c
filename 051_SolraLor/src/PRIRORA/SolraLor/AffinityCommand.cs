/*
 * Builds a console command that lists the address pairs held in the domains' affinity registry and
 * prints them as a table, optionally narrowed by an address filter. The constructor sets up a
 * tabulator with address columns and name columns. The name columns look each address up in the
 * same net manager. On each run PrintAffinityPairs fixes the set of pairs, filters it if a
 * parsable address was given, and hands the result with the verbose switch to PrintPairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    internal sealed class AffinityCommand
    {
        // ReSharper disable once StyleCop.SA1310
        private const string VerboseArgName = "Verbose";
        private const string AddressFilterArgName = "AddressFilter";

        private readonly NetManager netManager;

        private readonly Tabulator<KeyValuePair<Address, Address>> pairsTabulator;

        internal AffinityCommand(NetManager netManager)
        {
            this.netManager = netManager;
            // Addresses and names are given as two separate column groups, and PrintPairs passes
            // the verbose flag to Tabulate with them; the name columns call back into this
            // instance for a domain lookup on every row.
            this.pairsTabulator = new Tabulator<KeyValuePair<Address, Address>>(
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source", r => r.Key),
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Dest", r => r.Value)
                },
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source name", GetSourceName),
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Dest name", GetDestName)
                }
            );
        }

        public CmdBase Cmd => new Cmd("PAIRaffinity", "Get the address of the domain which is paired to that of the supplied address.", PrintAffinityPairs, new OptionalArgument(AddressFilterArgName, "Only include addresses that equal or are nested by the provided address"), new SwitchArgument('v', VerboseArgName, "Print verbose information."));

        private void PrintAffinityPairs(UserArgumentValues args)
        {
            // ToArray reads the registry once, so both branches below work on one fixed set of
            // pairs.
            var allPairings = this.netManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();
            var isVerbose = args.ArgumentIsPresent(VerboseArgName);

            // A missing filter argument, or one that does not parse as an address, falls through
            // to printing every pair rather than reporting an error.
            if (args.GetValueForArgument(AddressFilterArgName, out var queryAddress) && Address.TryParse(queryAddress, out var address))
            {
                Console.WriteLine("Printing all registered pairs which include addresses equalled or nested by {0}", address);
                // A pair is kept when the filter equals or nests either end, so a filter that
                // matches only the destination still shows the pair.
                PrintPairs(allPairings.Where(kvp => address.EqualsOrNests(kvp.Key) || address.EqualsOrNests(kvp.Value)).ToArray(), isVerbose);
            }
            else
            {
                Console.WriteLine("Printing all registered pairs:");
                PrintPairs(allPairings, isVerbose);
            }
        }

        private void PrintPairs(IEnumerable<KeyValuePair<Address, Address>> pairs, bool verbose)
        {
            Console.WriteLine(this.pairsTabulator.Tabulate(pairs, verbose));
        }

        private object GetSourceName(KeyValuePair<Address, Address> pair)
        {
            // The null-conditional turns a failed lookup into a null cell rather than a
            // NullReferenceException.
            return (netManager.Domains.Lookup(pair.Key))?.ToString();
        }

        private object GetDestName(KeyValuePair<Address, Address> pair)
        {
            return (netManager.Domains.Lookup(pair.Value))?.ToString();
        }
    }
}
