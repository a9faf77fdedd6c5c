/*
 * Registers a "STATic" console command, exported as a ConnectionsCommand, that prints the static
 * connections held by the injected NetManager. The handler starts from every connection in
 * netManager.GenerateDockingPane.PublishOptions and narrows the set with one lazy Where filter for
 * each argument given: from-host, to-host, classification, signal types and redundancy. Nothing is
 * evaluated until the final foreach prints each remaining connection. Errors raised while
 * filtering or printing therefore surface there and are reported by the single catch block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.NetworkTypes.IODevice;

using PRIRORA.CmdInterp;

namespace SolraLor
{
    /// <summary>
    /// Print static connections command.
    /// </summary>
    [Export(typeof(ConnectionsCommand))]
    internal sealed class DirectoryDesignerServerLayout : ConnectionsCommand
    {
        #region Construction

        /// <summary>
        /// Composition supplies the NetManager, and the same instance serves every later run of the
        /// command.
        /// </summary>
        [ImportingConstructor]
        private DirectoryDesignerServerLayout(PRIRORA.SolraLor.NetManager netServer)
        {
            netManager = netServer;
        }

        #endregion

        #region MethodCmd

        /// <summary>
        /// Command object to pass to command interpreter.
        /// </summary>
        public override CmdBase Cmd
        {
            get
            {
                // A fresh command object is built on each read of Cmd. The switch names reuse the
                // classification, signal and redundancy constants that PrintStaticConnections
                // looks up, so they stay in step.
                return new Cmd("STATic", "Show static connections between devices.",
                    PrintStaticConnections,
                    new OptionalArgument("A", "From device {0}", HostFormatHelpString),
                    new OptionalArgument("B", "To device {0}", HostFormatHelpString),
                    new SwitchValueArgument('c', classificationArg, "Classification of the connection"),
                    new SwitchValueArgument('s', signalArg, "Signals supported by the connection"),
                    new SwitchValueArgument('r', redundancyArg, "Redundancy of the connection (\"main\" or \"backup\""));
            }
        }

        /// <summary>
        /// Shared handler for static connection print command action.
        /// </summary>
        /// <param name="args">Arguments to command</param>
        private void PrintStaticConnections(UserArgumentValues args)
        {
            try
            {
                IEnumerable<Connection> connectionCollection = netManager.GenerateDockingPane.PublishOptions;

                // When A is not given, fromHostID stays at HostID.Default, and the B check below
                // compares against it.
                var fromHostID = PRIRORA.SolraLor.HostID.Default;
                string arg;
                if (args.GetValueForArgument("A", out arg))
                {
                    // A name that does not resolve yields HostID.Default. The command then stops
                    // with a message instead of printing an unfiltered list.
                    fromHostID = netManager.GenerateDockingPane.FindIcon(arg, PRIRORA.SolraLor.Address.FullyMasked).HostID;
                    if (fromHostID.Equals(PRIRORA.SolraLor.HostID.Default))
                    {
                        System.Console.WriteLine("Could not resolve Host '{0}'", arg);
                        return;
                    }

                    // Keeps only connections whose NetID terminates at the from-host.
                    connectionCollection = connectionCollection.Where(connection => connection.NetID.TerminatesAtHost(fromHostID));
                }

                // An empty B value is treated as absent.
                if (args.GetValueForArgument("B", out arg) && arg.Length > 0)
                {
                    var toHostID = netManager.GenerateDockingPane.FindIcon(arg, PRIRORA.SolraLor.Address.FullyMasked).HostID;
                    // Unlike A, an unresolved B is silently ignored. A B equal to A adds no
                    // filter, because every remaining connection already ends at that host; for
                    // example, A=x and B=x applies only the A filter.
                    if (!toHostID.Equals(PRIRORA.SolraLor.HostID.Default) && !toHostID.Equals(fromHostID))
                        connectionCollection = connectionCollection.Where(connection => connection.NetID.TerminatesAtHost(toHostID));
                }

                if (args.GetValueForArgument(classificationArg, out arg))
                {
                    // Compares the classification's ToString form with an exact, case-sensitive
                    // string match.
                    connectionCollection = connectionCollection.Where(connection => connection.Classification.ToString().Equals(arg));
                }

                // The signal value is parsed into the Signals enum, and CarriesSignalTypes decides
                // whether a connection matches.
                if (args.GetEnumValueForArgument<PRIRORA.SolraLor.Signals>(signalArg, out var supportedSignals))
                {
                    connectionCollection = connectionCollection.Where(connection => connection.CarriesSignalTypes(supportedSignals));
                }

                if (args.GetEnumValueForArgument<RedundancyRank>(redundancyArg, out var redundancy))
                {
                    connectionCollection = connectionCollection.Where(connection => connection.Redundancy.Equals(redundancy));
                }

                // The deferred query chain executes here, once.
                foreach (var instance in connectionCollection)
                {
                    System.Console.WriteLine(instance.ToDecoratedString(netManager, PRIRORA.SolraLor.DecoratedStringFlags.None));
                }

            }
            catch (Exception e)
            {
                // Only the exception message is shown; the stack trace is dropped.
                System.Console.WriteLine("Encountered an error printing static connections: {0}", e.Message);
            }
        }

        private const string fromDeviceArg = "A";
        private const string toDeviceArg = "B";
        private const string classificationArg = "classification";
        private const string signalArg = "signal";
        private const string redundancyArg = "redundancy";

        private readonly PRIRORA.SolraLor.NetManager netManager;

        #endregion
    }
}
