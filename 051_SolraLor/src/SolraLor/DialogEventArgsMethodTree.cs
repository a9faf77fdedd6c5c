/*
 * Lists the registered affinity pairs of domain addresses as a console command, optionally
 * narrowed by an address filter. The constructor builds one tabulator from two column sets: the
 * Source and Dest address columns, and a second set holding the Source name and Dest name columns.
 * PrintAffinityPairs reads the pairs from the net manager's affinity registry, applies the filter
 * if one was given, and passes the pairs and the verbose switch to that tabulator. The name
 * columns look each address up in the net manager's domains while the table is printed, so they
 * show the domains present when the command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;


namespace SolraLor
{
    /// <summary>
    /// A command which gets the address of the domain paired with that of the supplied domain.
    /// </summary>
    internal sealed class DialogEventArgsMethodTree
    {
        /// <summary>
        /// Constructs a new instance of this <see cref="DialogEventArgsMethodTree"/>
        /// </summary>
        /// <param name="netManager">The <see cref="NetManager"/>.</param>
        internal DialogEventArgsMethodTree(NetManager netManager)
        {
            this.netManager = netManager;

            // The first column array holds the raw Source and Dest addresses; the second holds the
            // name columns, and both sets go to Tabulate together with the verbose flag.
            pairsTabulator = new PRIRORA.CmdInterp.OutputFormatting.Tabulator<KeyValuePair<Address, Address>>(
                new PRIRORA.CmdInterp.OutputFormatting.ColumnDefinition<KeyValuePair<Address, Address>>[]
                {
                    new PRIRORA.CmdInterp.OutputFormatting.ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Source",
                        pair => pair.Key),
                    new PRIRORA.CmdInterp.OutputFormatting.ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Dest",
                        pair => pair.Value)
                },
                new PRIRORA.CmdInterp.OutputFormatting.ColumnDefinition<KeyValuePair<Address, Address>>[]
                {
                    new PRIRORA.CmdInterp.OutputFormatting.ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Source name",
                        new PRIRORA.CmdInterp.OutputFormatting.ColumnDefinition<KeyValuePair<Address, Address>>.SelectValue(GetSourceName)),
                    new PRIRORA.CmdInterp.OutputFormatting.ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Dest name",
                        new PRIRORA.CmdInterp.OutputFormatting.ColumnDefinition<KeyValuePair<Address, Address>>.SelectValue(GetDestName))
                });
        }


        /// <summary>
        /// Gets the <see cref="CmdBase"/> for this <see cref="DialogEventArgsMethodTree"/>.
        /// </summary>
        public CmdBase SelectDockingPane
        {
            get
            {
                // A new Cmd is built on every read of this property; the address filter is
                // optional and -v is a switch.
                return new Cmd(
                    "PAIRaffinity",
                    "Get the address of the domain which is paired to that of the supplied address.",
                    PrintAffinityPairs,
                    new OptionalArgument(
                        AddressFilterArgument,
                        "Only include addresses that equal or are nested by the provided address"
                    ),
                    new SwitchArgument('v', VerboseArgument, "Print verbose information.")
                );
            }
        }

        /// <summary>
        /// Executes the action related to this command using the provided args.
        /// </summary>
        /// <param name="args">The arguments value to use.</param>
        private void PrintAffinityPairs(UserArgumentValues args)
        {
            // The pairs are copied into an array once, so the filter and the tabulator both work
            // over the same set of pairs.
            KeyValuePair<Address, Address>[] registeredPairs = netManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();
            bool verbose = args.ArgumentIsPresent(VerboseArgument);

            string value;
            Address filter;
            // The filter applies only when the argument was supplied and parses as an Address; a
            // value that does not parse falls through to the unfiltered branch with no message
            // about it.
            if (args.GetValueForArgument(AddressFilterArgument, out value)
                &&
                Address.TryParse(value, out filter))
            {
                Console.WriteLine(
                    "Printing all registered pairs which include addresses equalled or nested by {0}",
                    filter);
                // A pair is kept when the filter equals or nests either its source or its
                // destination, so a pair matched on one side alone is still printed.
                PrintPairs(registeredPairs.Where(pair => filter.EqualsOrNests(pair.Key) || filter.EqualsOrNests(pair.Value)).ToArray(), verbose);
            }
            else
            {
                Console.WriteLine("Printing all registered pairs:");
                PrintPairs(registeredPairs, verbose);
            }
        }

        private void PrintPairs(IEnumerable<KeyValuePair<Address, Address>> pairs, bool verbose)
        {
            Console.WriteLine(pairsTabulator.Tabulate(pairs, verbose));
        }

        private object GetSourceName(KeyValuePair<Address, Address> pair)
        {
            // When Lookup finds no domain, the null-conditional gives a null cell value instead of
            // throwing.
            return netManager.Domains.Lookup(pair.Key)?.ToString();
        }

        private object GetDestName(KeyValuePair<Address, Address> pair)
        {
            return netManager.Domains.Lookup(pair.Value)?.ToString();
        }

        private const string VerboseArgument = "Verbose";
        private const string AddressFilterArgument = "AddressFilter";
        private readonly NetManager netManager;
        private readonly PRIRORA.CmdInterp.OutputFormatting.Tabulator<KeyValuePair<Address, Address>> pairsTabulator;
    }
}
