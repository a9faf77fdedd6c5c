/*
 * Registers a CONNection console command that lists device interconnections from the NetManager's
 * SaveClient table. PrintConnections chains a LINQ Where clause onto the connection sequence for
 * each supplied argument: host A, host B, classification, signal types and redundancy. Only
 * connections meeting every supplied condition are printed. Host A's resolved ID is kept in a
 * local so the B filter can skip an endpoint equal to A.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor
{
    class RegistryService
    {
        readonly NetManager _netManager;

        public RegistryService(NetManager netManager,
                               CmdLevel consoleInterpreter)
        {
            _netManager = netManager;

            consoleInterpreter.AddCmd(new Cmd("CONNection",
                                                             "Show device interconnections.",
                                                             PrintConnections,
                                                             new Argument[]
                                                             {
                                                                 new OptionalArgument("A",
                                                                                    "From device {0}",
                                                                                    "(numerical Host ID OR a name string)"),
                                                                 new OptionalArgument("B",
                                                                                    "To device {0}",
                                                                                    "(numerical Host ID OR a name string)"),
                                                                 new SwitchValueArgument('c',
                                                                                        "classification",
                                                                                        "Classification of the connection"),
                                                                 new SwitchValueArgument('s',
                                                                                        "signal",
                                                                                        "Signals supported by the connection"),
                                                                 new SwitchValueArgument('r',
                                                                                        "redundancy",
                                                                                        "Redundancy of the connection (\"main\" or \"backup\"")
                                                             }));
        }

        void PrintConnections(UserArgumentValues argsDB)
        {
            try
            {
                // Where is deferred, so none of the filters below runs until the foreach at the
                // end enumerates. The lambdas capture the local host IDs and parsed values.
                IEnumerable<Connection> connections = _netManager.SaveClient.Connections;
                {
                    // Starts at HostID.Default so that, when A is omitted, B's comparison against
                    // A reduces to the same Default check B already makes.
                    HostID netAHostID = HostID.Default;

                    string netANameStr;

                    if (argsDB.GetValueForArgument("A", out netANameStr))
                    {
                        // Resolve is given Address.FullyMasked as its second argument, and a
                        // resulting HostID equal to Default is treated as an unresolved name.
                        netAHostID = _netManager.SaveClient.Resolve(netANameStr, Address.FullyMasked).HostID;

                        if (netAHostID.Equals(HostID.Default))
                        {
                            Console.WriteLine("Could not resolve Host '{0}'", netANameStr);
                            return;
                        }

                        // Keeps only connections whose NetID reports that it terminates at host A.
                        connections = connections.Where(cxn => cxn.NetID.TerminatesAtHost(netAHostID));
                    }


                    string netBNameStr;
                    if (argsDB.GetValueForArgument("B", out netBNameStr))
                    {
                        // An empty B is ignored. A B that fails to resolve, or resolves to the
                        // same host as A, is also skipped silently, unlike A. Example: with A=X
                        // and B=X no second filter is added, so every connection terminating at X
                        // is printed.
                        if (netBNameStr.Length > 0)
                        { 
                            HostID netBHostID = _netManager.SaveClient.Resolve(netBNameStr, Address.FullyMasked).HostID;

                            if (!netBHostID.Equals(HostID.Default) && !netBHostID.Equals(netAHostID))
                            {
                                connections =
                                    connections.Where(cxn => cxn.NetID.TerminatesAtHost(netBHostID));
                            }
                        }
                    }


                    {
                        string classification;
                        if (argsDB.GetValueForArgument("classification", out classification))
                            connections = connections.Where(cxn => cxn.Classification.ToString().Equals(classification));
                    }


                    {
                        Signals signals;

                        // The signal text is parsed as a Signals enum value; CarriesSignalTypes
                        // decides whether each connection matches it.
                        if (argsDB.GetEnumValueForArgument("signal", out signals))
                            connections = connections.Where(cxn => cxn.CarriesSignalTypes(signals));
                    }


                    {
                        RedundancyRank redundancy;

                        // Redundancy is parsed as a RedundancyRank and compared with Equals. Text
                        // that fails to parse leaves this filter off.
                        if (argsDB.GetEnumValueForArgument("redundancy", out redundancy))
                            connections = connections.Where(cxn => cxn.Redundancy.Equals(redundancy));
                    }

                    // This loop triggers all the deferred filters and prints each surviving
                    // connection decorated with the NetManager.
                    foreach (Connection connection in connections)
                        Console.WriteLine(connection.ToDecoratedString(_netManager,
                                                                   DecoratedStringFlags.None));
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown while resolving, parsing or enumerating the filtered sequence
                // are printed by message.
                Console.WriteLine("Encountered an error printing connections: {0}", e.Message);
            }
        }
    }
}
