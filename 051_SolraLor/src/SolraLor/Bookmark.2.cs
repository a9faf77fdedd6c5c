/*
 * Builds a "CONNections" command level and a "STATic" command that prints the static connections
 * in the network table, narrowed by optional endpoint, classification, signal and redundancy
 * filters. BookmarkAttribute's constructor creates two command providers, VectorSite and
 * BitmapScope, and adds one command from each to the level, which callers reach through
 * JoinEditor. When STATic runs, ShowStaticConnections starts from the full connection list and
 * chains a deferred LINQ Where for each argument given. It then hands the sequence to a
 * ConnectionsPrinter, so the filters only run when the printer enumerates it.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor
{
    /// <summary>
    /// Defines a <see cref="PRIRORA.CmdInterp.CmdLevel"/> named "CONNections"
    /// </summary>
    internal class BookmarkAttribute
    {
        /// <summary>
        /// Help-text fragments passed as format arguments for "{0}" placeholders in argument
        /// descriptions: versionList is used by STATic here and nameAvailable by ResourceContext's
        /// Domain command.
        /// </summary>
        public const string nameAvailable = "(dot-separated, numerical address OR domain name)";
        public const string versionList = "(numerical Host ID OR a name string)";

        /// <summary>
        /// A single level per BookmarkAttribute instance; the constructor fills it, so JoinEditor
        /// always returns a level that already holds both commands.
        /// </summary>
        private readonly CmdLevel connectionsLevel = new("CONNections", "Commands that interrogate connections on the network.");

        internal BookmarkAttribute(NetManager netManager, DynamicPortsRegistry dynamicPortsRegistry, TerminalsPrinter terminalsPrinter)
        {
            // VectorSite needs the ports registry and the terminals printer as well as the
            // manager, and only its DisableConnection command is registered here.
            VectorSite execShow = new(netManager, dynamicPortsRegistry, terminalsPrinter);
            this.connectionsLevel.AddCmd(execShow.DisableConnection);

            BitmapScope execStatic = new(netManager);
            this.connectionsLevel.AddCmd(execStatic.EditEditor);
        }

        public CmdBase JoinEditor
        {
            get
            {
                // Returns the same level object on every read, so commands added in the
                // constructor are the ones callers see.
                return this.connectionsLevel;
            }
        }
    }

    /// <summary>
    /// Defines a <see cref="PRIRORA.CmdInterp.Cmd"/> with title "STATic" for printing known static <see cref="Connection"/>s.
    /// </summary>
    /// <seealso cref="PRIRORA.CmdInterp.Cmd" />
    internal sealed class BitmapScope
    {
        /// <summary>
        /// Argument keys; ShowStaticConnections looks values up by these strings, so each must
        /// match the name used in EditEditor's argument definitions.
        /// </summary>
        private const string FromArgument = "A";
        private const string ToArgument = "B";
        private const string ClassificationArgument = "classification";
        private const string SignalArgument = "signal";
        private const string RedundancyArgument = "redundancy";
        private const string VerboseArgument = "verbose";

        private readonly NetManager netManager;
        private readonly ConnectionsPrinter connectionsPrinter;

        internal BitmapScope(NetManager netManager)
        {
            this.netManager = netManager;
            // The printer is created once and reused for every run of the command.
            this.connectionsPrinter = new ConnectionsPrinter(netManager);
        }

        public CmdBase EditEditor
        {
            get
            {
                // A new Cmd is built on each read, bound to this instance's handler; A and B are
                // positional and optional, while c, s, r and v are switches.
                return new Cmd("STATic", "Show static connections between devices.", this.ShowStaticConnections,
                new OptionalArgument(FromArgument, "From device {0}.", new object[] { BookmarkAttribute.versionList }),
                new OptionalArgument(ToArgument, "To device {0}.", new object[] { BookmarkAttribute.versionList }),
                new SwitchValueArgument('c', ClassificationArgument, "Classification of the connection.", Array.Empty<object>()),
                new SwitchValueArgument('s', SignalArgument, "Signals supported by the connection(s).", Array.Empty<object>()),
                new SwitchValueArgument('r', RedundancyArgument, "Redundancy of the connection(s) (\"main\" or \"backup\".", Array.Empty<object>()),
                new SwitchArgument('v', VerboseArgument, "Display verbose information instead of a summary.", Array.Empty<object>()));
            }
        }

        private void ShowStaticConnections(UserArgumentValues args)
        {
            try
            {
                // One filter object carries the parsed values, and each Where captures a method of
                // it, so these fields must stay unchanged until printing enumerates the sequence.
                ConnectionFilter filterOptions = new();
                System.Collections.Generic.IEnumerable<Connection> connectionCollection = this.netManager.Table.Connections;
                // Default stands for "no source host". It is also compared against the destination
                // below, so it must be set even when A is absent.
                filterOptions.hostId = HostID.Default;
                if (args.GetValueForArgument(FromArgument, out string fromHost))
                {
                    // Resolution failure shows up as HostID.Default; the command then prints an
                    // error and stops without listing anything.
                    filterOptions.hostId = this.netManager.Table.Resolve(fromHost, Address.FullyMasked).HostID;
                    if (filterOptions.hostId.Equals(HostID.Default))
                    {
                        System.Console.WriteLine("Could not resolve Host '" + fromHost + "'");
                        return;
                    }
                    connectionCollection = connectionCollection.Where(filterOptions.MatchesHost);
                }
                // An empty B counts as absent. If B resolves to Default or to the same host as A,
                // no destination filter is added: "STATic h1 h1" lists every connection at h1, and
                // an unresolvable B is dropped without a message.
                if (args.GetValueForArgument(ToArgument, out string toHost) && toHost.Length > 0)
                {
                    DestinationFilter destinationFilter = new();
                    destinationFilter.hostId = this.netManager.Table.Resolve(toHost, Address.FullyMasked).HostID;
                    if (!destinationFilter.hostId.Equals(HostID.Default) && !destinationFilter.hostId.Equals(filterOptions.hostId))
                    {
                        connectionCollection = connectionCollection.Where(destinationFilter.MatchesHost);
                    }
                }
                // The user's text is compared with the connection classification's ToString using
                // string.Equals, which is ordinal, so case and spelling must match exactly.
                if (args.GetValueForArgument(ClassificationArgument, out filterOptions.classification))
                {
                    connectionCollection = connectionCollection.Where(filterOptions.MatchesClassification);
                }
                // Keeps connections for which CarriesSignalTypes returns true for the parsed
                // Signals value.
                if (args.GetEnumValueForArgument(SignalArgument, out filterOptions.signals))
                {
                    connectionCollection = connectionCollection.Where(filterOptions.MatchesSignals);
                }
                if (args.GetEnumValueForArgument(RedundancyArgument, out filterOptions.redundancy))
                {
                    connectionCollection = connectionCollection.Where(filterOptions.MatchesRedundancy);
                }
                // Each Where narrows the previous sequence, so all given filters must hold for a
                // connection to be printed.
                bool showAll = args.ArgumentIsPresent(VerboseArgument);
                this.connectionsPrinter.Print(connectionCollection, showAll);
            }
            catch (System.Exception exc)
            {
                // Also catches exceptions raised inside the deferred filters, since they run
                // during Print within this try block.
                System.Console.WriteLine("Encountered an error printing static connections: " + exc.Message);
            }
        }

        /// <summary>
        /// Fields are public fields rather than properties, so GetValueForArgument can write into
        /// them directly as out arguments.
        /// </summary>
        private sealed class ConnectionFilter
        {
            public HostID hostId;
            public string classification;
            public Signals signals;
            public RedundancyRank redundancy;

            internal bool MatchesHost(Connection connection)
            {
                return connection.NetID.TerminatesAtHost(this.hostId);
            }

            internal bool MatchesClassification(Connection connection)
            {
                return connection.Classification.ToString().Equals(this.classification);
            }

            internal bool MatchesSignals(Connection connection)
            {
                return connection.CarriesSignalTypes(this.signals);
            }

            internal bool MatchesRedundancy(Connection connection)
            {
                return connection.Redundancy.Equals(this.redundancy);
            }
        }

        /// <summary>
        /// A separate holder keeps the destination host from overwriting the source host. Both
        /// filters call TerminatesAtHost, so each host only has to be one end of the connection, in
        /// either direction.
        /// </summary>
        private sealed class DestinationFilter
        {
            public HostID hostId;

            internal bool MatchesHost(Connection connection)
            {
                return connection.NetID.TerminatesAtHost(this.hostId);
            }
        }
    }
}
