/*
 * Defines the PAIRaffinity console command, which prints the address pairs registered in the
 * affinity registry of a NetManager supplied at construction. The constructor builds one reusable
 * Tabulator. Its columns show the source and destination of each pair, and further columns look
 * those addresses up as domains and show them as text. Each run of the handler takes a snapshot of
 * the registered pairs, optionally narrows it with an address filter, and passes the result and
 * the verbose switch to the tabulator for printing.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp.OutputFormatting;

namespace SolraLor
{
    /// <summary>
    /// A class to register SolraLor commands.
    /// </summary>
    internal sealed class DiskResolverOutlineAttribute
    {
        /// <summary>
        /// The NetManager instance.
        /// </summary>
        private readonly NetManager _netManager;

        /// <summary>
        /// The tabulator for outputting tables.
        /// </summary>
        private readonly Tabulator<KeyValuePair<Address, Address>> _tabulator;

        #region Constructors
        /// <summary>
        /// Create a new instance of this command register class.
        /// </summary>
        /// <param name="netManager">The NetManager instance.</param>
        internal DiskResolverOutlineAttribute(NetManager netManager)
        {
            _netManager = netManager;

            // The first array holds the Source and Dest address columns. The second holds name
            // columns filled by ResolveOutline and BuildMethod, which query the NetManager's
            // domains for each pair they are asked to show.
            _tabulator = new Tabulator<KeyValuePair<Address, Address>>(
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Source",
                        new ColumnDefinition<KeyValuePair<Address, Address>>.SelectValue(
                            (pair) =>
                            {
                                return pair.Key;
                            }
                        )
                    ),
                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Dest",
                        new ColumnDefinition<KeyValuePair<Address, Address>>.SelectValue(
                            (pair) =>
                            {
                                return pair.Value;
                            }
                        )
                    )
                },
                new[]
                {
                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Source name",
                        new ColumnDefinition<KeyValuePair<Address, Address>>.SelectValue(
                            (pair) =>
                            {
                                return ResolveOutline(pair);
                            }
                        )
                    ),
                    new ColumnDefinition<KeyValuePair<Address, Address>>(
                        "Dest name",
                        new ColumnDefinition<KeyValuePair<Address, Address>>.SelectValue(
                            (pair) =>
                            {
                                return BuildMethod(pair);
                            }
                        )
                    )
                }
            );

        }
        #endregion

        #region MethodSignature

        /// <summary>
        /// The Cmd specifying the command's name and default
        /// arguments which can be overridden by passing values
        /// to this class's constructor.
        /// </summary>
        public CmdBase CopyBuilder
        {
            get
            {
                // A new Cmd is built on every read of this property. Both arguments are optional,
                // so the command can run with no arguments at all.
                return new Cmd(
                    "PAIRaffinity",
                    "Get the address of the domain which is paired to that of the supplied address.",
                    RegisterTreeNode,
                    new OptionalArgument(
                        AddressFilter,
                        "Only include addresses that equal or are nested by the provided address"
                    ),
                    new SwitchArgument(
                        'v',
                        Verbose,
                        "Print verbose information."
                    )
                );
            }
        }

        /// <summary>
        /// This class holds the parsed filter in a field, so Address.TryParse can write straight
        /// into it and ReplacePage can be passed to Where as a method group.
        /// </summary>
        private sealed class GroupScopeOutlineAttribute
        {
            public Address AddressFilter;
            internal bool ReplacePage(KeyValuePair<Address, Address> pair)
            {
                // A pair is kept when the filter equals or nests either its source or its
                // destination; for example, a filter that nests only the destination still keeps
                // the pair.
                return this.AddressFilter.EqualsOrNests(pair.Key) || this.AddressFilter.EqualsOrNests(pair.Value);
            }
        }

        /// <summary>
        /// The method to determine how to respond to the command.
        /// </summary>
        /// <param name="userParameters">A sequence of user arguments, keyed by the corresponding argument's long name.</param>
        private void RegisterTreeNode(UserArgumentValues userParameters)
        {
            GroupScopeOutlineAttribute groupScopeOutlineAttribute = new GroupScopeOutlineAttribute();

            // ToArray takes a snapshot, so the filtering and printing below work on one fixed set
            // of pairs.
            var details = _netManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();

            var verbose = userParameters.ArgumentIsPresent(Verbose);

            // If the filter is absent or does not parse as an address, this branch is skipped and
            // every registered pair is printed instead.
            if (userParameters.GetValueForArgument(AddressFilter, out var filter)
                && Address.TryParse(filter, out groupScopeOutlineAttribute.AddressFilter))
            {
                System.Console.WriteLine("Printing all registered pairs which include addresses equalled or nested by {0}", groupScopeOutlineAttribute.AddressFilter);
                OpenCondition(
                    details.Where(groupScopeOutlineAttribute.ReplacePage).ToArray(),
                    verbose
                );
                return;
            }

            System.Console.WriteLine("Printing all registered pairs:");
            OpenCondition(details, verbose);
        }

        private void OpenCondition(IEnumerable<KeyValuePair<Address, Address>> details, bool verbose)
        {
            // The verbose flag is passed through unchanged; Tabulate decides what it changes in
            // the output.
            System.Console.WriteLine(_tabulator.Tabulate(details, verbose));
        }

        private object ResolveOutline(KeyValuePair<Address, Address> pair)
        {
            // The result is null when no domain is found for the source address, so the cell gets
            // null rather than an exception.
            return _netManager.Domains.Lookup(pair.Key)?.ToString();
        }

        #endregion

        #region OutlineSpec

        private object BuildMethod(KeyValuePair<Address, Address> pair)
        {
            // This is the same lookup as ResolveOutline, applied to the destination address of the
            // pair.
            return _netManager.Domains.Lookup(pair.Value)?.ToString();
        }

        #region Arguments

        private const string Verbose = "Verbose";
        private const string AddressFilter = "AddressFilter";

        #endregion

        #endregion

    }
}
