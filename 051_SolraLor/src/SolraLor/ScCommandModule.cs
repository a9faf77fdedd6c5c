/*
 * Builds the "STATic" console command, which prints static connections from the network table,
 * narrowed by optional filters. The delegate begins with all connections and chains a LINQ Where
 * for each argument that is present: endpoint A, endpoint B, classification text, signal types and
 * redundancy rank. The filters combine with AND. The result and the verbose switch then go to a
 * ConnectionsPrinter that the module creates for itself. Nothing is filtered until the printer
 * enumerates the sequence, and any exception from parsing, resolving or printing is caught and
 * written to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Commands to get information on static connections.
    /// </summary>
    internal sealed class ScCommandModule
    {
        private const String argNameA = "A";
        private const String argNameB = "B";
        private const String argNameClass = "classification";
        private const String argNameSignal = "signal";
        private const String argNameRedundancy = "redundancy";
        private const String argNameVerbose = "verbose";

        private readonly NetManager netManager;
        private readonly ConnectionsPrinter printer;

        /// <summary>
        /// The printer is built from the same net manager that is used to resolve host arguments.
        /// </summary>
        internal ScCommandModule(NetManager netManager)
        {
            this.netManager = netManager;
            printer = new ConnectionsPrinter(netManager);
        }

        /// <summary>
        /// A command to view and filter static connections along with additional information.
        /// </summary>
        public CmdBase ScCmd
        {
            get
            {
                return new Cmd("STATic", "Show static connections between devices.", ScCmdDelegate,
                new Argument[] {
                    new OptionalArgument(argNameA, "From device {0}.", IoCommandModule.argNameHostLabelString),
                    new OptionalArgument(argNameB, "To device {0}.", IoCommandModule.argNameHostLabelString),
                    new SwitchValueArgument('c', argNameClass, "Classification of the connection."),
                    new SwitchValueArgument('s', argNameSignal, "Signals supported by the connection(s)."),
                    new SwitchValueArgument('r', argNameRedundancy, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                    new SwitchArgument('v', argNameVerbose, "Display verbose information instead of a summary.")
                });
            }
        }

        /// <summary>
        /// Implements show static connections command.
        /// </summary>
        /// <param name="argumentValues">The user provided argument values.</param>
        private void ScCmdDelegate(UserArgumentValues argumentValues)
        {
            try
            {               
                IEnumerable<Connection> connections = netManager.Table.Connections;
                // HostID.Default also stands for "no A given"; B is later compared against it, so
                // B is still applied when A is absent.
                HostID argA = HostID.Default;
                String hostRawString;
                if (argumentValues.GetValueForArgument(argNameA, out hostRawString))
                {
                    // Resolve signals failure by returning HostID.Default, not by throwing.
                    argA = netManager.Table.Resolve(hostRawString, Address.FullyMasked).HostID;
                    // An unresolved A aborts the whole command with a message.
                    if (argA.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + hostRawString + "'");
                        return;
                    }
                    connections = connections.Where(c => c.NetID.TerminatesAtHost(argA));
                }

                String argB;
                // Unlike A, an empty or unresolved B is silently ignored rather than aborting. A B
                // that resolves to the same host as A is also skipped. For example, A=7 and B=7
                // lists every connection that touches host 7, not only connections from 7 back to
                // 7.
                if (argumentValues.GetValueForArgument(argNameB, out argB) && argB.Length > 0)
                {
                    HostID hostIdB = netManager.Table.Resolve(argB, Address.FullyMasked).HostID;
                    if (!hostIdB.Equals(HostID.Default) && !hostIdB.Equals(argA))
                        connections = connections.Where(c => c.NetID.TerminatesAtHost(hostIdB));
                }

                String argC;
                if (argumentValues.GetValueForArgument(argNameClass, out argC))
                    connections = connections.Where(c => c.Classification.ToString().Equals(argC));

                Signals argS;
                // Whether a connection matches is decided by CarriesSignalTypes with the parsed
                // Signals value.
                if (argumentValues.GetEnumValueForArgument(argNameSignal, out argS))
                    connections = connections.Where(c => c.CarriesSignalTypes(argS));

                RedundancyRank argR;
                // Equality with the parsed rank means only connections of exactly that one rank
                // are listed.
                if (argumentValues.GetEnumValueForArgument(argNameRedundancy, out argR))
                    connections = connections.Where(c => c.Redundancy.Equals(argR));

                bool argV = argumentValues.ArgumentIsPresent(argNameVerbose);

                // The verbose switch only changes how the printer formats output, not which
                // connections are selected.
                printer.Print(connections, argV);
            }
            catch (Exception e) { Console.WriteLine("Encountered an error printing static connections: " + e.Message); }
        }
    }
}
