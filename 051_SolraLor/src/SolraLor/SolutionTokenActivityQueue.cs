/*
 * Defines the REDirection console command, which lists each original domain address together with
 * the address it is redirected to. The pairs come from the domain redirector of the singleton net
 * manager, and the cast requires that redirector to be a BookmarkSiteActivityQueue. An optional
 * address filter narrows the pairs before a tabulator renders both addresses and the domain names
 * looked up for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal class SolutionTokenActivityQueue
    {
        private const string VerboseArgument = "Verbose";
        private const string AddressFilterArgument = "AddressFilter";

        private readonly NetManager netManager;
        /// <summary>
        /// Built once in the constructor. The key of each pair is the original address and the
        /// value is the redirected one, and the two name columns query the domains for every row.
        /// </summary>
        private readonly Tabulator<KeyValuePair<Address, Address>> tabulator;
        
        internal SolutionTokenActivityQueue()
        {
            netManager = NetManager.Instance;
            tabulator = new Tabulator<KeyValuePair<Address, Address>>(
                        new[]
                        {
                            new ColumnDefinition<KeyValuePair<Address, Address>>("Original Domain Address", keyValuePair => keyValuePair.Key),
                            new ColumnDefinition<KeyValuePair<Address, Address>>("Original Domain Name", GetOriginalDomainName),
                            new ColumnDefinition<KeyValuePair<Address, Address>>("Redirected Domain Address", keyValuePair => keyValuePair.Value),
                            new ColumnDefinition<KeyValuePair<Address, Address>>("Redirected Domain Name", GetRedirectedDomainName)
                        });
        }
        
        public CmdBase ConnectEmulator
        {
            get
            {
                return new Cmd("REDirection", "Prints domain addresses and the address to which they are redirected to.", PrintRedirections,
                    new OptionalArgument(AddressFilterArgument, "Only include addresses that equal or are nested by the provided address"),
                    new SwitchArgument('v', VerboseArgument, "Print verbose information."));
            }
        }

        private void PrintRedirections(UserArgumentValues arguments)
        {
            var filter = new AddressFilter();
            var pairs = ((BookmarkSiteActivityQueue) netManager.Domains.Redirector).DeleteStub();
            var verbose = arguments.ArgumentIsPresent(VerboseArgument);
            // The filter is used only when the argument is present and parses as an address. A
            // missing or unparsable filter falls back to printing every pair, so a mistyped
            // address prints the full list.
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
        
        private object GetOriginalDomainName(KeyValuePair<Address, Address> pair)
        {
            // When the lookup finds no domain, this yields null instead of throwing.
            return netManager.Domains.Lookup(pair.Key)?.ToString();
        }

        private object GetRedirectedDomainName(KeyValuePair<Address, Address> pair)
        {
            return netManager.Domains.Lookup(pair.Value)?.ToString();
        }

        /// <summary>
        /// Holds the parsed address so that Includes can serve as a Where predicate. A pair matches
        /// when the filter address equals or nests either its original or its redirected address.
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
