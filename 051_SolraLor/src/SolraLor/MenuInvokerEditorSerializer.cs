/*
 * Prints the address pairs held in the domains' affinity registry as a console table. The user can
 * narrow the list to pairs whose source or destination equals, or is nested by, a given address.
 * The tabulator is built once per instance with two column sets: the raw source and destination
 * addresses, and the domain names found by looking each address up in the NetManager's domains.
 * Tabulate gets the verbose switch along with the pairs. An unparsable filter is ignored and every
 * pair is printed.
 */
using PRIRORA.SolraLor;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
    internal sealed class MenuInvokerEditorSerializer
    {
        private const string VerboseArgument = "Verbose";

        private const string AddressFilterArgument = "AddressFilter";

        private readonly NetManager netManager;

        /// <summary>
        /// The name columns call back into this instance, so each table looks up domain names as
        /// they stand when it is printed.
        /// </summary>
        private readonly Tabulator<KeyValuePair<Address, Address>> pairsTabulator;

        internal MenuInvokerEditorSerializer(NetManager netManager)
        {
            this.netManager = netManager;
            this.pairsTabulator = new Tabulator<KeyValuePair<Address, Address>>(
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Source",
                        a => a.Key),

                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Dest",
                        a => a.Value)
                },
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Source name",
                        a => this.GetSourceName(a)),

                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Dest name",
                        a => this.GetDestName(a))
                });
        }

        public CmdBase LoadMenu
        {
            get
            {
                return new Cmd(
                    "PAIRaffinity",
                    "Get the address of the domain which is paired to that of the supplied address.",
                    PrintPairs,
                    new OptionalArgument(AddressFilterArgument, "Only include addresses that equal or are nested by the provided address"),
                    new SwitchArgument('v', VerboseArgument, "Print verbose information.")
                );
            }
        }

        private void PrintPairs(UserArgumentValues arguments)
        {
            var addressFilter = new AddressFilter();

            // The registry is copied to an array once, so both branches print from the same set of
            // pairs.
            var registeredPairs = this.netManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();

            var verbose = arguments.ArgumentIsPresent(MenuInvokerEditorSerializer.VerboseArgument);

            string filterText;
            // The filter is used only when the argument is present and parses as an Address. A
            // missing or unparsable value falls through to the unfiltered branch, and the rejected
            // text is not reported.
            if (arguments.GetValueForArgument(MenuInvokerEditorSerializer.AddressFilterArgument, out filterText) &&
                 Address.TryParse(filterText, out addressFilter.Filter))
            {
                System.Console.WriteLine("Printing all registered pairs which include addresses equalled or nested by {0}", addressFilter.Filter);

                // Matches is passed directly as the Where predicate. It reads the Filter field
                // that TryParse has just written.
                this.PrintTable(registeredPairs.Where(addressFilter.Matches).ToArray(), verbose);
            }
            else
            {
                System.Console.WriteLine("Printing all registered pairs:");
                this.PrintTable(registeredPairs, verbose);
            }
        }

        private void PrintTable(IEnumerable<KeyValuePair<Address, Address>> pairs, bool verbose)
        {
            System.Console.WriteLine(this.pairsTabulator.Tabulate(pairs, verbose));
        }

        private object GetSourceName(KeyValuePair<Address, Address> pair)
        {
            // An address with no matching domain gives a null name cell instead of an exception.
            return this.netManager.Domains.Lookup(pair.Key)?.ToString();
        }

        private object GetDestName(KeyValuePair<Address, Address> pair)
        {
            return this.netManager.Domains.Lookup(pair.Value)?.ToString();
        }

        /// <summary>
        /// A class with a public field lets Address.TryParse write the parsed value straight into
        /// Filter through its out parameter.
        /// </summary>
        private sealed class AddressFilter
        {
            public Address Filter;

            internal bool Matches(KeyValuePair<Address, Address> pair)
            {
                // A pair is kept if either side is covered, so a filter that covers only the
                // destination still selects the pair.
                return this.Filter.EqualsOrNests(pair.Key) || this.Filter.EqualsOrNests(pair.Value);
            }
        }
    }
}
