/*
 * Builds the CONNections command level, which holds two commands: DYN, from
 * BuilderTreeDatabaseEditor, and STATic, from OutlineInfoDatabaseEditor. STATic starts from every
 * connection in the net manager's table. It stacks one deferred Where filter for each argument the
 * user supplied: endpoint A, endpoint B, classification, signal and redundancy. The combined
 * sequence goes to a ConnectionsPrinter together with the verbose flag, so the filters run only
 * while printing. If A cannot be resolved, the command stops with a message, and any exception is
 * caught and reported on the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
    /// <summary>
    /// Provides information about static connections between devices on the network.
    /// </summary>
    internal class OptionsEditorDatabaseEditor
    {
        /// <summary>
        /// Description of a domain address argument.
        /// </summary>
        public const string DomainAddressDescription = "(dot-separated, numerical address OR domain name)";

        /// <summary>
        /// Description of a host identifier argument.
        /// </summary>
        public const string HostIdDescription = "(numerical Host ID OR a name string)";

        /// <summary>
        /// Built module.
        /// </summary>
        private readonly CmdLevel _level =
                       new CmdLevel("CONNections", "Commands that interrogate connections on the network.");

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="netManager">Network manager.</param>
        /// <param name="dynamicPorts">Dynamic port registry.</param>
        /// <param name="terminalsPrinter">Port printer.</param>
        internal OptionsEditorDatabaseEditor(NetManager netManager, DynamicPortsRegistry dynamicPorts, TerminalsPrinter terminalsPrinter)
        {
            // The DYN property returns a new Cmd on each read, so the level keeps exactly the
            // instance added here.
            var connectionsCommand = new BuilderTreeDatabaseEditor(netManager, dynamicPorts, terminalsPrinter);
            _level.AddCmd(connectionsCommand.BatchBuildMemory);

            // Only netManager is passed, and STATic builds its own ConnectionsPrinter rather than
            // sharing the terminals printer.
            var staticConnectionsCommand = new OutlineInfoDatabaseEditor(netManager);
            _level.AddCmd(staticConnectionsCommand.TestEmulator);
        }

        /// <summary>
        /// Returns the same CmdLevel instance every time, holding the two commands added by the
        /// constructor.
        /// </summary>
        public CmdBase InsertXmlFile
        {
            get { return _level; }
        }
    }

    /// <summary>
    /// Implements the 'static' command.
    /// </summary>
    internal sealed class OutlineInfoDatabaseEditor
    {
        /// <summary>
        /// Name of the parameter option for address of A.
        /// </summary>
        private const string AParamName = "A";

        /// <summary>
        /// Name of the parameter option for address of B.
        /// </summary>
        private const string BParamName = "B";

        /// <summary>
        /// Name of the classification filter option.
        /// </summary>
        private const string ClassificationOptionName = "classification";

        /// <summary>
        /// Name of the signal filter option.
        /// </summary>
        private const string SignalOptionName = "signal";

        /// <summary>
        /// Name of the redundancy filter option.
        /// </summary>
        private const string RedundancyOptionName = "redundancy";

        /// <summary>
        /// Name of the verbosity output option.
        /// </summary>
        private const string VerboseOut = "verbose";

        /// <summary>
        /// Manager that houses connection information.
        /// </summary>
        private readonly NetManager _netManager;

        /// <summary>
        /// Printer.
        /// </summary>
        private readonly ConnectionsPrinter _printer;

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="netManager">Network manager.</param>
        internal OutlineInfoDatabaseEditor(NetManager netManager)
        {
            _netManager = netManager;
            // The printer is constructed with the same net manager that supplies the connections
            // it will print.
            _printer = new ConnectionsPrinter(netManager);
        }

        /// <summary>
        /// Description of the level command block.
        /// </summary>
        public CmdBase TestEmulator
        {
            get
            {
                // A and B are positional optional arguments, the c, s and r switches each take a
                // value, and v is a plain flag.
                return new Cmd
                    (
                        "STATic",
                        "Show static connections between devices.",
                        ShowStaticConnections,
                        new OptionalArgument
                            (
                            AParamName,
                            "From device {0}.",
                            "(numerical Host ID OR a name string)"
                            ),
                        new OptionalArgument
                            (
                            BParamName,
                            "To device {0}.",
                            "(numerical Host ID OR a name string)"
                            ),
                        new SwitchValueArgument
                            (
                            'c',
                            ClassificationOptionName,
                            "Classification of the connection."
                            ),
                        new SwitchValueArgument
                            (
                            's',
                            SignalOptionName,
                            "Signals supported by the connection(s)."
                            ),
                        new SwitchValueArgument
                            (
                            'r',
                            RedundancyOptionName,
                            "Redundancy of the connection(s) (\"main\" or \"backup\"."
                            ),
                        new SwitchArgument
                            (
                            'v',
                            VerboseOut,
                            "Display verbose information instead of a summary."
                            )
                    );
            }
        }

        /// <summary>
        /// Holds the filter values for one STATic run. Its predicate methods read these fields only
        /// when the printer enumerates, so changing a field after its filter has been added would
        /// change that filter.
        /// </summary>
        private sealed class StaticConnectionFilter
        {
            public HostID AHostID;
            public string ClassificationString;
            public Signals SignalType;
            public RedundancyRank Redundancy;

            internal bool TerminatesAtA(Connection connection)
            {
                return connection.NetID.TerminatesAtHost(AHostID);
            }

            internal bool MatchesClassification(Connection connection)
            {
                // Compares the classification's ToString text with the user's value using string
                // Equals, which is ordinal and case-sensitive.
                return connection.Classification.ToString().Equals(ClassificationString);
            }

            internal bool CarriesSignal(Connection connection)
            {
                return connection.CarriesSignalTypes(SignalType);
            }

            internal bool MatchesRedundancy(Connection connection)
            {
                return connection.Redundancy.Equals(Redundancy);
            }
        }

        private void ShowStaticConnections(UserArgumentValues userArguments)
        {
            try
            {
                // Enumerable to filter and pass to the printer
                IEnumerable<Connection> connectionsToShow = _netManager.Table.Connections;

                /// A
                var helper = new StaticConnectionFilter();
                // Default means "no A given", and the B step relies on this to tell whether A
                // filtering is active.
                helper.AHostID = HostID.Default;
                string aAddressText;
                if (userArguments.GetValueForArgument(AParamName, out aAddressText))
                {
                    helper.AHostID = _netManager.Table.Resolve(aAddressText, Address.FullyMasked).HostID;
                    // A resolution that yields HostID.Default counts as a failure, and the whole
                    // command stops with nothing printed beyond this message.
                    if (helper.AHostID.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + aAddressText + "'");
                        return;
                    }
                    // The method group is bound to helper, so the predicate uses AHostID as it
                    // stands when enumeration happens.
                    connectionsToShow = connectionsToShow.Where(helper.TerminatesAtA);
                }

                /// B
                string bAddressText;
                // Empty B text is ignored, and so is a B that fails to resolve: neither adds a
                // filter nor prints a message.
                if (userArguments.GetValueForArgument(BParamName, out bAddressText) && bAddressText.Length > 0)
                {
                    var bHostId = _netManager.Table.Resolve(bAddressText, Address.FullyMasked).HostID;
                    // Resolved
                    if (!bHostId.Equals(HostID.Default))
                    {
                        // If not the same host, filter
                        if (!bHostId.Equals(helper.AHostID))
                        {
                            // When B resolves to the same host as A, the A filter already requires
                            // that endpoint, so no second filter is added. With no A, AHostID is
                            // Default, which a resolved B never equals, so this filter always
                            // applies.
                            connectionsToShow = connectionsToShow.Where(connection => connection.NetID.TerminatesAtHost(bHostId));
                        }
                    }
                }

                ///classification
                if (userArguments.GetValueForArgument(ClassificationOptionName, out helper.ClassificationString))
                {
                    // The out argument writes straight into the helper field, and the predicate
                    // compares against that text.
                    connectionsToShow = connectionsToShow.Where(helper.MatchesClassification);
                }

                /// Signal
                if (userArguments.GetEnumValueForArgument(SignalOptionName, out helper.SignalType))
                {
                    // The switch is parsed into a Signals value, and the filter keeps connections
                    // for which CarriesSignalTypes returns true.
                    connectionsToShow = connectionsToShow.Where(helper.CarriesSignal);
                }

                /// Redundancy
                if (userArguments.GetEnumValueForArgument(RedundancyOptionName, out helper.Redundancy))
                {
                    // Keeps only connections whose Redundancy equals the parsed RedundancyRank.
                    connectionsToShow = connectionsToShow.Where(helper.MatchesRedundancy);
                }

                /// Verbosity
                var verboseOut = userArguments.ArgumentIsPresent(VerboseOut);

                // Nothing has been filtered yet: all stacked Where clauses run as the printer
                // enumerates, and any exception they throw is caught below.
                _printer.Print(connectionsToShow, verboseOut);
            }
            catch (Exception ex)
            {
                // Exceptions raised anywhere in the try block, including during printing, are
                // reported here with only their message.
                Console.WriteLine("Encountered an error printing static connections: " + ex.Message);
            }
        }
    }
}
