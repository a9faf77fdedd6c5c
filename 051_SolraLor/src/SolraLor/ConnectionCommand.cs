/*
 * Provides the CONNection command, exported through MEF as a ConnectionsCommand, which prints
 * connections from the NetManager's table. Optional endpoint hosts, classification, signal mask
 * and redundancy each add a LINQ Where clause to the previous result. The chain is deferred, so no
 * filter runs until the final print loop enumerates it. Exceptions raised while filtering or
 * printing are caught and their message printed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor
{
    [Export(typeof(ConnectionsCommand))]
    internal class ConnectionCommand : ConnectionsCommand
    {
        private readonly NetManager netManager;

        [ImportingConstructor]
        public ConnectionCommand(NetManager netManager)
        {
            this.netManager = netManager;
        }

        /// <summary>
        /// A new Cmd, with its argument definitions, is built each time this property is read.
        /// </summary>
        public override CmdBase Cmd => new Cmd("CONNection", "Show device interconnections.", Execute,
                new OptionalArgument("A", "From device {0}", "(numerical Host ID OR a name string)"),
                new OptionalArgument("B", "To device {0}", "(numerical Host ID OR a name string)"),
                new SwitchValueArgument('c', "classification", "Classification of the connection"),
                new SwitchValueArgument('s', "signal", "Signals supported by the connection"),
                new SwitchValueArgument('r', "redundancy", "Redundancy of the connection (\"main\" or \"backup\""));

        private void Execute(UserArgumentValues args)
        {
            try
            {
                IEnumerable<Connection> connections = this.netManager.Table.Connections;

                // HostID.Default marks that no A host was given; B is later compared against it so
                // the same host is not filtered twice.
                HostID restrainedHost = HostID.Default;
                if (args.GetValueForArgument("A", out string nodeA))
                {
                    restrainedHost = this.netManager.Domains.Resolve(nodeA).HostID;
                    // An unresolved A host is reported and ends the command before anything is
                    // printed.
                    if (restrainedHost.Equals(Address.FullyMasked.HostID))
                    {
                        Console.WriteLine("Could not resolve Host '{0}'", nodeA);
                        return;
                    }
                    connections = connections.Where(_ => _.NetID.TerminatesAtHost(restrainedHost));
                }

                // An empty B is ignored, and so is a B that does not resolve, which is printed
                // nowhere, unlike A.
                if (args.GetValueForArgument("B", out string nodeB) && nodeB.Length > 0)
                {
                    var hostB = this.netManager.Domains.Resolve(nodeB).HostID;
                    // A B equal to A adds nothing, since A's filter already keeps only connections
                    // ending at that host.
                    if (!hostB.Equals(Address.FullyMasked.HostID) && !hostB.Equals(restrainedHost))
                        connections = connections.Where(_ => _.NetID.TerminatesAtHost(hostB));
                }

                // The classification text must match the enum value's ToString exactly, because
                // string.Equals here is ordinal and case-sensitive.
                if (args.GetValueForArgument("classification", out string classification))
                    connections = connections.Where(_ => _.Classification.ToString().Equals(classification));

                if (args.GetEnumValueForArgument("signal", out Signals mask))
                    connections = connections.Where(_ => _.CarriesSignalTypes(mask));

                if (args.GetEnumValueForArgument("redundancy", out RedundancyRank redundancy))
                    connections = connections.Where(_ => _.Redundancy.Equals(redundancy));

                // Enumerating here runs every Where clause, so exceptions from the filters surface
                // in this loop and reach the catch below.
                foreach (var connection in connections)
                    Console.WriteLine(connection.ToDecoratedString(DecoratedStringFlags.None));
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error printing connections: {0}", e.Message);
            }
        }
    }
}
