/*
 * Provides a "PAIRaffinity" console command that lists the affinity address pairs registered in
 * the net manager's domain registry. An optional filter address limits the list to pairs in which
 * either address equals, or is nested by, the filter. Output goes through a tabulator with address
 * columns and domain-name columns, and the names are looked up at print time. The verbose switch
 * is passed through to the tabulator.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.CmdInterp;
    using PRIRORA.CmdInterp.OutputFormatting;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Diagnostics.Domains;
    using PRIRORA.SolraLor.Snapshotting;

    /// <remarks>Intended to be thread-confined.</remarks>
    internal sealed class OptionsTypeDirectoryManager
    {
        private const string VerboseArgument = "Verbose";
        private const string AddressFilterArgument = "AddressFilter";
        private readonly NetManager netManager;
        /// <summary>
        /// Holds two column sets: the source and destination addresses, and their domain names.
        /// PrintPairs passes the verbose flag to Tabulate along with them.
        /// </summary>
        private readonly Tabulator<KeyValuePair<Address, Address>> pairsTabulator;

        internal OptionsTypeDirectoryManager(NetManager netManager)
        {
            this.netManager = netManager;

            // Built per instance, not statically, because the name columns call instance methods
            // that use netManager.
            pairsTabulator = new Tabulator<KeyValuePair<Address, Address>>
            (
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source", kvp => kvp.Key),
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Dest", kvp => kvp.Value)
                },
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source name", GetSourceName),
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Dest name", GetDestName)
                }
            );
        }

        public CmdBase DisconnectEditor
        {
            get
            {
                return new Cmd
                (
                    "PAIRaffinity",
                    "Get the address of the domain which is paired to that of the supplied address.",
                    PrintAffinityPairs,
                    new OptionalArgument
                    (
                        OptionsTypeDirectoryManager.AddressFilterArgument,
                        "Only include addresses that equal or are nested by the provided address",
                        Array.Empty<object>()
                    ),
                    new SwitchArgument
                    (
                        'v',
                        OptionsTypeDirectoryManager.VerboseArgument,
                        "Print verbose information.",
                        Array.Empty<object>()
                    )
                );
            }
        }

        private void PrintAffinityPairs(UserArgumentValues arguments)
        {
            Address filterAddress;

            // Copied to an array once, so filtering and printing work on a single snapshot of the
            // registry.
            var registeredPairsArray = netManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();
            
            bool verbose = arguments.ArgumentIsPresent(OptionsTypeDirectoryManager.VerboseArgument);

            string filterString;
            // A missing filter and one that fails to parse both take the else branch, so either
            // case lists every pair.
            if
            (
                arguments.GetValueForArgument(OptionsTypeDirectoryManager.AddressFilterArgument, out filterString)
                && Address.TryParse(filterString, out filterAddress)
            )
            {
                Console.WriteLine("Printing all registered pairs which include addresses equalled or nested by {0}", filterAddress);

                // A pair is kept if either side matches. For example, when the filter nests the
                // source but not the destination, the pair is still printed.
                PrintPairs(
                    registeredPairsArray
                    .Where(pair => filterAddress.EqualsOrNests(pair.Key) || filterAddress.EqualsOrNests(pair.Value))
                    .ToArray(),
                    verbose
                );
            }
            else
            {
                Console.WriteLine("Printing all registered pairs:");
                PrintPairs(registeredPairsArray, verbose);
            }
        }

        private void PrintPairs(IEnumerable<KeyValuePair<Address, Address>> pairs, bool verbose)
        {
            Console.WriteLine(pairsTabulator.Tabulate(pairs, verbose));
        }

        /// <summary>
        /// Lookup returning null gives a null cell instead of an exception; GetDestName does the
        /// same for the destination address.
        /// </summary>
        private object GetSourceName(KeyValuePair<Address, Address> pair)
        {
            return netManager.Domains.Lookup(pair.Key)?.ToString();
        }

        private object GetDestName(KeyValuePair<Address, Address> pair)
        {
            return netManager.Domains.Lookup(pair.Value)?.ToString();
        }
    }
}
