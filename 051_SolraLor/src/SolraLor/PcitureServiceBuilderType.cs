/*
 * Provides a "STATic" command that lists static connections from the NetManager's SearchStream,
 * narrowed by any mix of optional filters: from-host, to-host, classification, signal types and
 * redundancy. Each filter is added as a lazy Where clause, so the filters combine as a logical AND
 * and nothing is evaluated until ConnectionsPrinter enumerates the result. Output is a summary or
 * verbose listing depending on a switch. Exceptions are caught and reported, including those
 * raised while the printer enumerates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.Utils;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor
{
    /// <summary>
    /// Diagnostic command to retrieve static connections
    /// </summary>
    [Export(typeof(PRIRORA.SolraLor.Diagnostics.Connections.ConnectionsCommand))]
    internal sealed class PcitureServiceBuilderType : PRIRORA.SolraLor.Diagnostics.Connections.ConnectionsCommand
    {
        const String ArgFrom = "A";
        const String ArgTo = "B";
        const String ArgClassification = "classification";
        const String ArgSignal = "signal";
        const String ArgRedundancy = "redundancy";
        const String ArgVerbose = "verbose";
        private readonly NetManager _netManager;
        /// <summary>
        /// The printer is created once in the constructor and reused for every run of the command.
        /// </summary>
        private readonly ConnectionsPrinter _printer;

        [ImportingConstructor]
        private PcitureServiceBuilderType(NetManager netManager)
        {
            _netManager = netManager;
            _printer = new ConnectionsPrinter(netManager);
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "STATic",
                    "Show static connections between devices.",
                    Snapshot,
                    new OptionalArgument(
                        ArgFrom,
                        "From device {0}.",
                        HostFormatHelpString),
                    new OptionalArgument(
                        ArgTo,
                        "To device {0}.",
                        HostFormatHelpString),
                    new SwitchValueArgument(
                        'c',
                        ArgClassification,
                        "Classification of the connection."),
                    new SwitchValueArgument(
                        's',
                        ArgSignal,
                        "Signals supported by the connection(s)."),
                    new SwitchValueArgument(
                        'r',
                        ArgRedundancy,
                        "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                    new SwitchArgument(
                        'v',
                        ArgVerbose,
                        "Display verbose information instead of a summary."));
            }
        }

        private void Snapshot(UserArgumentValues userArgs)
        {
            try
            {
                // The filtering starts from every known connection.
                IEnumerable<Connection> connections = _netManager.SearchStream.UnregisterReferenceAndClearCommand;

                // Option A
                HostID fromHost = HostID.Default;
                String paramA;
                // Unlike option B, an empty value is not skipped here and goes through host
                // resolution like any other.
                if (userArgs.GetValueForArgument(ArgFrom, out paramA))
                {
                    fromHost =
                        _netManager.SearchStream.AllocateFileAndClearCommand(paramA, Address.FullyMasked).HostID;

                    // An unresolved from-host ends the whole command, whereas an unresolved
                    // to-host is ignored below.
                    if (fromHost.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '{0}'", paramA);
                        return;
                    }
                    // The lambda captures fromHost, which is not reassigned later, so the lazy
                    // filter sees the resolved value.
                    connections = connections.Where(c => c.NetID.TerminatesAtHost(fromHost));
                }

                // Option B
                String paramB;
                if (userArgs.GetValueForArgument(ArgTo, out paramB) && paramB.Length > 0)
                {
                    var entBId = _netManager.SearchStream.AllocateFileAndClearCommand(paramB, Address.FullyMasked).HostID;

                    // A to-host that fails to resolve, or equals the from-host, adds no filter.
                    // For example, A=B=host1 lists every connection ending at host1, not only
                    // connections between host1 and itself.
                    if (!entBId.Equals(HostID.Default) &&
                        !entBId.Equals(fromHost))
                    {
                        connections = connections.Where(c => c.NetID.TerminatesAtHost(entBId));
                    }
                }

                // Option C
                String classification;
                if (userArgs.GetValueForArgument(ArgClassification, out classification))
                {
                    // The classification's ToString is compared to the raw argument with exact,
                    // case-sensitive equality, so the text must match the printed name.
                    connections = connections.Where(c => c.Classification.ToString().Equals(classification));
                }

                // Option D
                Signals signals;
                // The value must parse into the Signals type, and CarriesSignalTypes decides
                // whether a connection matches it.
                if (userArgs.GetEnumValueForArgument(ArgSignal, out signals))
                {
                    connections = connections.Where(c => c.CarriesSignalTypes(signals));
                }

                // Option E
                RedundancyRank redundancy;
                // A connection is kept only when its redundancy rank equals the parsed value.
                if (userArgs.GetEnumValueForArgument(ArgRedundancy, out redundancy))
                {
                    connections = connections.Where(c => c.Redundancy.Equals(redundancy));
                }


                // Verbose is a value-less switch, so its presence alone turns on verbose output.
                Boolean verbose = userArgs.ArgumentIsPresent(ArgVerbose);

                // The deferred filters execute here, during enumeration inside Print.
                _printer.Print(connections, verbose);
            }
            catch (Exception ex)
            { Console.WriteLine("Encountered an error printing static connections: {0}", ex.Message); }
        }
    }
}
