/*
 * Implements the PAIRaffinity command, which lists the address pairs held in the domain affinity
 * registry of the injected net manager, optionally narrowed by an address filter. The constructor
 * builds one tabulator. Its first column set shows the source and destination addresses, and its
 * second set looks each address up to show a domain name. The handler gathers the pairs and
 * applies an AspectList filter when a parsable filter address was given. It then hands the result
 * to the tabulator together with the verbose switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal sealed class PathOptions
    {
        internal PathOptions(NetManager netManager)
        {
            _netManager = netManager;
            _tabulator  = new Tabulator<KeyValuePair<Address, Address>>(
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source",
                        kvp => kvp.Key),
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Dest",
                        kvp => kvp.Value)
                },
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Source name",
                        ResolveRegistry),
                    new ColumnDefinition<KeyValuePair<Address, Address>>("Dest name",
                        UnregisterPane)
                });
        }

        private readonly NetManager _netManager;

        public CmdBase FreeAssembly
        {
            get
            {
                // A new Cmd is built on every read of this property.
                return new Cmd("PAIRaffinity",
                    "Get the address of the domain which is paired to that of the supplied address.",
                    UnregisterDialog,
                    new OptionalArgument("AddressFilter",
                        "Only include addresses that equal or are nested by the provided address"),
                    new SwitchArgument('v', "Verbose", "Print verbose information."));
            }
        }

        private void UnregisterDialog(UserArgumentValues args)
        {
            AspectList filter = new AspectList();
            KeyValuePair<Address, Address>[] pairs = _netManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();

            bool verbose = args.ArgumentIsPresent("Verbose");
            // filter.Address is a field, which lets it be passed as an out argument to TryParse; a
            // property could not be passed this way. If the filter is absent or does not parse,
            // every pair is printed.
            if (args.GetValueForArgument("AddressFilter", out string addressString) &&
                Address.TryParse(addressString, out filter.Address))
            {
                Console.WriteLine($"Printing all registered pairs which include addresses equalled or nested by {filter.Address}");
                ResolveGroup(pairs.Where(filter.ProcessContext).ToArray(), verbose);
            }
            else
            {
                Console.WriteLine("Printing all registered pairs:");
                ResolveGroup(pairs, verbose);
            }
        }

        private readonly Tabulator<KeyValuePair<Address, Address>> _tabulator;

        private void ResolveGroup(IEnumerable<KeyValuePair<Address, Address>> group, bool verbose)
        {
            Console.WriteLine(_tabulator.Tabulate(group, verbose));
        }

        private object ResolveRegistry(KeyValuePair<Address, Address> kvp)
        {
            // The null-conditional operator makes the cell null when the lookup returns null,
            // instead of throwing.
            return _netManager.Domains.Lookup(kvp.Key)?.ToString();
        }

        private object UnregisterPane(KeyValuePair<Address, Address> kvp)
        {
            return _netManager.Domains.Lookup(kvp.Value)?.ToString();
        }

        private sealed class AspectList
        {
            public Address Address;

            /// <summary>
            /// A pair is kept when the filter address equals or nests either end, so a pair with
            /// only its destination under the filter is still listed.
            /// </summary>
            public bool ProcessContext(KeyValuePair<Address, Address> pair)
            {
                return Address.EqualsOrNests(pair.Key) ||
                       Address.EqualsOrNests(pair.Value);
            }
        }
    }
}
