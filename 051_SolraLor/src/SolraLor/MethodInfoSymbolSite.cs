/*
 * Provides a console command that prints domain redirection pairs as a table, optionally narrowed
 * by an address filter. The constructor captures the NetManager singleton and builds the tabulator
 * once. Its name columns resolve each address through the domain registry only at tabulation time,
 * so the names reflect the registry as it is when the command runs. The handler fetches the pair
 * dictionary, filters it when a parsable filter address is given, and passes the result to the
 * shared tabulator.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
    /// <summary>
    /// Provides a command to print all of the domain redirection pairs.
    /// </summary>
    internal class MethodInfoSymbolSite
    {
        /// <summary>
        /// Verbose switch argument symbol.
        /// </summary>
        private const string VerboseSymbol = "Verbose";

        /// <summary>
        /// The optional address filter argument symbol.
        /// </summary>
        private const string AddressFilterSymbol = "AddressFilter";

        /// <summary>
        /// The referenced <see cref="NetManager"/> instance.
        /// </summary>
        private readonly NetManager netManager;
        /// <summary>
        /// Reused for every invocation; in each pair the key is the original address and the value
        /// is the redirected one.
        /// </summary>
        private readonly Tabulator<KeyValuePair<Address, Address>> pairsTabulator;
        internal MethodInfoSymbolSite()
        {
            netManager = NetManager.Instance;
            // The name columns use a null-conditional ToString, so an address with no registered
            // domain gives a null cell instead of throwing.
            pairsTabulator = new Tabulator<KeyValuePair<Address, Address>>(
                new ColumnDefinition<KeyValuePair<Address, Address>>("Original Domain Address", p => p.Key),
                new ColumnDefinition<KeyValuePair<Address, Address>>(
                    "Original Domain Name", p => netManager.Domains.Lookup(p.Key)?.ToString()
                ),
                new ColumnDefinition<KeyValuePair<Address, Address>>("Redirected Domain Address", p => p.Value),
                new ColumnDefinition<KeyValuePair<Address, Address>>(
                    "Redirected Domain Name", p => netManager.Domains.Lookup(p.Value)?.ToString()
                )
            );
        }
        public CmdBase DisconnectBitmap
        {
            get
            {
                return new Cmd(
                    "REDirection",
                    "Prints domain addresses and the address to which they are redirected to.",
                    PrintRedirections,
                    new OptionalArgument(AddressFilterSymbol, "Only include addresses that equal or are nested by the provided address"),
                    new SwitchArgument('v', VerboseSymbol, "Print verbose information.")
                );
            }
        }
        private void PrintRedirections(UserArgumentValues arguments)
        {
            Dictionary<Address, Address> redirectionPairs = netManager.Domains.Redirector.ChangeCommand();
            bool verbose = arguments.ArgumentIsPresent(VerboseSymbol);

            Address addressFilter;
            // A filter that is absent or fails to parse falls through to the unfiltered branch, so
            // a mistyped address prints every pair.
            if (arguments.GetValueForArgument(AddressFilterSymbol, out string addressFilterText) && Address.TryParse(addressFilterText, out addressFilter))
            {
                Console.WriteLine($"Printing all registered pairs which include addresses equalled or nested by {addressFilter}");
                // A pair is kept when either side equals or sits under the filter address. For
                // example, filter A keeps A→B and C→A, but drops C→D when neither C nor D is
                // nested by A.
                PrintPairs(
                    redirectionPairs.Where(p => addressFilter.EqualsOrNests(p.Key) || addressFilter.EqualsOrNests(p.Value)).ToArray(),
                    verbose
                );
            }
            else
            {
                Console.WriteLine("Printing all registered pairs:");
                PrintPairs(redirectionPairs, verbose);
            }
        }
        private void PrintPairs(IEnumerable<KeyValuePair<Address, Address>> pairs, bool verbose)
        {
            Console.WriteLine(pairsTabulator.Tabulate(pairs, verbose));
        }
    }
}
