/*
 * Provides the PAIRaffinity console command, which tabulates the address pairs registered in the
 * domains' affinity registry. The constructor defines source and destination address columns, plus
 * a second group of name columns. Those names are looked up in the net manager's domains only when
 * the table is printed. Execute takes a snapshot of the pairs and can narrow it to pairs touching
 * a filter address. It passes the verbose switch to Tabulate along with the rows.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;
using System.Linq;
using PRIRORA.Utils;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using System.Linq.Expressions;

namespace SolraLor {
    internal sealed class ToolboxDriveConverter {

        private const string VerboseArgument = "Verbose";
        private const string AddressFilterArgument = "AddressFilter";

        private readonly NetManager netManager;
        private readonly Tabulator<KeyValuePair<Address, Address>> tabulator;

        internal ToolboxDriveConverter(NetManager netManager) {
            this.netManager = netManager;
            // The name columns use instance methods rather than lambdas over the pair alone
            // because they need netManager to look up domains.
            this.tabulator = new Tabulator<KeyValuePair<Address, Address>>(
                new ColumnDefinition<KeyValuePair<Address, Address>>[] {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source", (KeyValuePair<Address, Address> pair) => pair.Key)
                    , new ColumnDefinition<KeyValuePair<Address, Address>>("Dest", (KeyValuePair<Address, Address> pair) => pair.Value)
                },
                new ColumnDefinition<KeyValuePair<Address, Address>>[] {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source name", GetSourceName)
                    , new ColumnDefinition<KeyValuePair<Address, Address>>("Dest name", GetDestName)
                }
            );
        }

        public CmdBase SortVector =>
            new Cmd("PAIRaffinity"
                , "Get the address of the domain which is paired to that of the supplied address."
                , Execute
                , new OptionalArgument(AddressFilterArgument, "Only include addresses that equal or are nested by the provided address")
                , new SwitchArgument('v', VerboseArgument, "Print verbose information.")
            );

        private void Execute(UserArgumentValues arguments) {
            // The address stays null unless TryParse succeeds, and Matches is only used on that
            // branch.
            var filter = new NestingFilter {
                address =  null
            };
            // ToArray takes a snapshot, so the filtering and printing below work on one fixed
            // list.
            var pairs = this.netManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();
            var verbose = arguments.ArgumentIsPresent(VerboseArgument);

            // TryParse writes straight into the filter's field. If the argument is absent or
            // cannot be parsed, all pairs are printed under the unfiltered heading.
            if (arguments.GetValueForArgument(AddressFilterArgument, out var addressFilter) &&
                Address.TryParse(addressFilter, out filter.address)) {
                Console.WriteLine("Printing all registered pairs which include addresses equalled or nested by {0}", filter.address);
                this.PrintPairs(pairs.Where(filter.Matches).ToArray(), verbose);
            } else {
                Console.WriteLine("Printing all registered pairs:");
                this.PrintPairs(pairs, verbose);
            }

        }

        private void PrintPairs(IEnumerable<KeyValuePair<Address, Address>> pairs, bool verbose) {
            Console.WriteLine(this.tabulator.Tabulate(pairs, verbose));
        }

        private Object GetSourceName(KeyValuePair<Address, Address> pair) {
            // An address with no matching domain gives a null cell instead of throwing.
            return this.netManager.Domains.Lookup(pair.Key)?.ToString();
        }

        private Object GetDestName(KeyValuePair<Address, Address> pair) {
            return this.netManager.Domains.Lookup(pair.Value)?.ToString();
        }

        /// <summary>
        /// A class with a public field lets TryParse write into it by out parameter, and lets
        /// Matches serve as a Where predicate.
        /// </summary>
        private sealed class NestingFilter {
            public Address address;

            internal bool Matches(KeyValuePair<Address, Address> pair) {
                // A pair is kept if either end equals the filter address or is nested under it,
                // even when the other end is unrelated.
                return this.address.EqualsOrNests(pair.Key) || this.address.EqualsOrNests(pair.Value);
            }
        }
    }
}
