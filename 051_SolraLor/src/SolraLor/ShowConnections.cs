/*
 * Registers a CONNection console command that lists connections from the NetManager's
 * DisconnectDisk, narrowed by optional arguments. Execute starts from the full connection sequence
 * and stacks one Where clause per argument given, so each filter narrows the result of the
 * previous one. LINQ filtering is deferred: the predicates run only when the final foreach
 * enumerates, which still lies inside the try, so errors raised by a predicate are reported by the
 * same handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    class ShowConnections
    {
        readonly PRIRORA.SolraLor.NetManager _netManager;

        public ShowConnections(PRIRORA.SolraLor.NetManager netManager, CmdLevel plugin)
        {
            _netManager = netManager;

            var command = new Cmd("CONNection", "Show device interconnections.", Execute,
                                      new OptionalArgument("A", "From device {0}", "(numerical Host ID OR a name string)"),
                                      new OptionalArgument("B", "To device {0}","(numerical Host ID OR a name string)"),
                                      new SwitchValueArgument('c', "classification", "Classification of the connection"),
                                      new SwitchValueArgument('s', "signal", "Signals supported by the connection"),
                                      new SwitchValueArgument('r', "redundancy", "Redundancy of the connection (\"main\" or \"backup\""));

            plugin.AddCmd(command);
        }

        void Execute(UserArgumentValues stuff)
        {
            try
            {
                IEnumerable<Connection> connections = _netManager.DisconnectDisk.Connections;
                // hostA keeps the Default value when no A argument is given; the B filter below
                // compares against it.
                var hostA = PRIRORA.SolraLor.HostID.Default;

                // Prepare filters
                string argA;

                if (stuff.GetValueForArgument("A", out argA))
                {
                    // A HostID equal to Default after resolution is treated as "could not resolve"
                    // and ends the command.
                    hostA = _netManager.DisconnectDisk.Resolve(argA, PRIRORA.SolraLor.Address.FullyMasked).HostID;

                    if (hostA.Equals(PRIRORA.SolraLor.HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '{0}'", argA);
                        return;
                    }

                    connections = connections.Where(c => c.NetID.TerminatesAtHost(hostA));
                }

                string argB;

                // An empty B value is skipped, the same as an absent one.
                if (stuff.GetValueForArgument("B", out argB) && argB.Length > 0)
                {
                    var hostB = _netManager.DisconnectDisk.Resolve(argB, PRIRORA.SolraLor.Address.FullyMasked).HostID;

                    // Unlike A, an unresolved B, or a B naming the same host as A, quietly adds no
                    // filter. For example, giving hostX for both A and B lists every connection at
                    // hostX.
                    if (!hostB.Equals(PRIRORA.SolraLor.HostID.Default) && !hostB.Equals(hostA))
                        connections = connections.Where(c => c.NetID.TerminatesAtHost(hostB));
                }

                string classification;
                if (stuff.GetValueForArgument("classification", out classification))
                    connections = connections.Where(c => c.Classification.ToString().Equals(classification));

                Signals signal;
                // An argument that does not parse as Signals makes this return false, which leaves
                // the filter off rather than reporting an error.
                if (stuff.GetEnumValueForArgument("signal", out signal))
                    connections = connections.Where(c => c.CarriesSignalTypes(signal));

                IODevice.RedundancyRank redundancy;
                if (stuff.GetEnumValueForArgument("redundancy", out redundancy))
                    connections = connections.Where(c => c.Redundancy.Equals(redundancy));

                // Enumerating here is what actually runs all the filters stacked above.
                foreach (var connection in connections)
                    Console.WriteLine(connection.ToDecoratedString(_netManager, DecoratedStringFlags.None));
            }
            catch(Exception e)
            {
                Console.WriteLine("Encountered an error printing connections: {0}", e.Message);
            }
        }
    }
}
