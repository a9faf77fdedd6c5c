/*
 * Provides the REDirection command, which prints every registered domain redirection as a table of
 * original and redirected addresses together with their domain names. The redirection pairs come
 * from the net manager's domain redirector and can be narrowed by an address filter. They are then
 * handed to a tabulator whose four columns are set up once in the constructor. The two name
 * columns look each address up in the net manager's domains at print time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal class DeviceCollectionDriveConverter
    {
        private const string verboseArg = "Verbose";
        private const string filterArg = "AddressFilter";

        private readonly NetManager _hostManager;
        private readonly Tabulator<KeyValuePair<Address, Address>> _tabulator;

        internal DeviceCollectionDriveConverter()
        {
            _hostManager = NetManager.Instance;

            _tabulator = new Tabulator<KeyValuePair<Address, Address>>(new[]
            {
                new ColumnDefinition<KeyValuePair<Address, Address>>("Original Domain Address", pair => pair.Key),
                new ColumnDefinition<KeyValuePair<Address, Address>>("Original Domain Name", LookupOriginalName),
                new ColumnDefinition<KeyValuePair<Address, Address>>("Redirected Domain Address", pair => pair.Value),
                new ColumnDefinition<KeyValuePair<Address, Address>>("Redirected Domain Name", LookupRedirectedName)
            });
        }

        public CmdBase SortVector
        {
            get
            {
                return new Cmd(
                    "REDirection",
                    "Prints domain addresses and the address to which they are redirected to.",
                    PrintRedirections,
                    new OptionalArgument(filterArg, "Only include addresses that equal or are nested by the provided address"),
                    new SwitchArgument('v', verboseArg, "Print verbose information.")
                    );
            }
        }

        private void PrintRedirections(UserArgumentValues arguments)
        {
            // The redirector is cast to CommandEventArgsDriveConverter to reach DisposeStream, and
            // any other redirector type makes the cast throw InvalidCastException.
            var redirections = ((CommandEventArgsDriveConverter)_hostManager.Domains.Redirector).DisposeStream();

            var verbose = arguments.ArgumentIsPresent(verboseArg);

            var filterString = string.Empty;

            var config = new AddressFilter();

            // The filter applies only when the argument is given and parses as an Address. A
            // missing or unparsable filter falls through and prints all pairs. TryParse writes
            // straight into the filter object's field, which Matches then reads.
            if (arguments.GetValueForArgument(filterArg, out filterString) && Address.TryParse(filterString, out config.filter))
            {
                Console.WriteLine("Printing all registered pairs which include addresses equalled or nested by {0}", config.filter);

                PrintPairs(redirections.Where(config.Matches).ToArray(), verbose);

                return;
            }
            Console.WriteLine("Printing all registered pairs:");

            PrintPairs(redirections, verbose);

        }

        private void PrintPairs(IEnumerable<KeyValuePair<Address, Address>> directions, bool verbose)
        {
            Console.WriteLine(_tabulator.Tabulate(directions, verbose));
        }

        /// <summary>
        /// An address with no known domain yields null here instead of throwing.
        /// </summary>
        private object LookupOriginalName(KeyValuePair<Address, Address> pair)
        {
            return _hostManager.Domains.Lookup(pair.Key)?.ToString();
        }

        private object LookupRedirectedName(KeyValuePair<Address, Address> pair)
        {
            return _hostManager.Domains.Lookup(pair.Value)?.ToString();
        }

        /// <summary>
        /// A pair matches when the filter equals or nests either side. So a redirection into the
        /// filtered range is listed even if its original address lies outside that range.
        /// </summary>
        private sealed class AddressFilter
        {
            public Address filter;

            public bool Matches(KeyValuePair<Address, Address> redirection)
            {
                return filter.EqualsOrNests(redirection.Key) || filter.EqualsOrNests(redirection.Value);
            }
        }
    }
}
