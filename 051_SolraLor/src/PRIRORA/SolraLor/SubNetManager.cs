/*
 * Provides two console commands that print network data: DYN lists registered dynamic ports, and
 * STATic lists static connections from the net table. Each class wraps its handler in a Cmd built
 * from its argument definitions. Host arguments are resolved through the net table with a fully
 * masked address, and HostID.Default marks a failed lookup. Filters are chained as lazy Where
 * clauses that only run when the printer enumerates them. That enumeration happens inside the
 * handler's try block, so errors raised while filtering are still caught and reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Handles the DYN command, reading ports from the registry and printing them with the printer
    /// passed in by the caller.
    /// </summary>
    internal sealed class DynamicPortsCmd
    {
        private const string IdArg = "Id";
        private readonly NetManager netManager;
        private readonly DynamicPortsRegistry dynamicPorts;
        private readonly TerminalsPrinter printer;

        internal DynamicPortsCmd(NetManager netManage, DynamicPortsRegistry dynports, TerminalsPrinter printer)
        {
            netManager = netManage;
            dynamicPorts = dynports;
            this.printer = printer;
        }


        /// <summary>
        /// Builds a new Cmd on every access; the single optional Id argument accepts either a
        /// numeric host ID or a name.
        /// </summary>
        public CmdBase CMD
        {
            get
            {
                return new Cmd("DYN", "Show dynamic connection ports registered against devices.", QueryConnection,
                    new OptionalArgument(IdArg,
                        "ID of the device to filter by {0}", "(numerical Host ID OR a name string)"));
            }
        }

        /// <summary>
        /// DynamicPorts command delegate.
        /// </summary>
        /// <param name="args"></param>
        private void QueryConnection(UserArgumentValues args)
        {
            try
            {
                // Starts from every registered dynamic port, so leaving out Id or giving an empty
                // value prints the whole registry.
                IEnumerable<Terminal> ports = dynamicPorts.AllRegisteredDynamicPorts.AsEnumerable();

                if (args.GetValueForArgument(IdArg, out string idstr) && (idstr.Length > 0))
                {
                    HostID hid = netManager.Table.Resolve(idstr, Address.FullyMasked).HostID;

                    // An unresolved name comes back as HostID.Default, which ends the command
                    // without printing any ports.
                    if (hid.Equals(HostID.Default))
                    {
                        Console.WriteLine($"Failed to resolve host {hid}.");
                        return;
                    }

                    // Keeps only ports on the resolved host; the filter is applied later, when
                    // Print enumerates the sequence.
                    ports = ports.Where((port) => port.HostID.Equals(hid));
                }

                printer.Print(ports);
            }
            catch (Exception ex)
            {
                // Catches failures from host resolution and from the deferred filtering inside
                // Print.
                Console.WriteLine($"Encountered an error printing connections: {ex.Message}");
            }
        }
    }





    /// <summary>
    /// Handles the STATic command and creates its own ConnectionsPrinter from the net manager.
    /// </summary>
    internal sealed class StaticConnectionsCmd
    {
        private const string A = "A";
        private const string B = "B";
        private const string classification = "classification";
        private const string signal = "signal";
        private const string redundancy = "redundancy";
        private const string verbose = "verbose";
        private readonly NetManager netManager;
        private readonly ConnectionsPrinter printer;

        internal StaticConnectionsCmd(NetManager netManage)
        {
            netManager = netManage;
            printer = new ConnectionsPrinter(netManage);
        }

        /// <summary>
        /// The switches c, s, r and v map to classification, signal, redundancy and verbose; every
        /// argument is optional.
        /// </summary>
        public CmdBase CMD =>
            new Cmd("STATic", "Show static connections between devices.", ShowStaticConnections,
                new OptionalArgument(A, "From device {0}.", "(numerical Host ID OR a name string)"),
                new OptionalArgument(B, "To device {0}.", "(numerical Host ID OR a name string)"),
                new SwitchValueArgument('c', classification,
                    "Classification of the connection."),
                new SwitchValueArgument('s', signal,
                    "Signals supported by the connection(s)."),
                new SwitchValueArgument('r', redundancy,
                    "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                new SwitchArgument('v', verbose, "Display verbose information instead of a summary."));

        private void ShowStaticConnections(UserArgumentValues args)
        {
            try
            {
                IEnumerable<Connection> connections = netManager.Table.Connections;


                // Stays HostID.Default when A is absent; the B check below compares against this
                // value.
                HostID fromHost = HostID.Default;
                if (args.GetValueForArgument(A, out string fromIDStr))
                {
                    fromHost = netManager.Table.Resolve(fromIDStr, Address.FullyMasked).HostID;

                    if (fromHost.Equals(HostID.Default))
                    {
                        Console.WriteLine($"Could not resolve Host '{fromIDStr}'");
                        return;
                    }

                    // Keeps only connections whose NetID terminates at the A host.
                    connections = connections.Where((conn) => conn.NetID.TerminatesAtHost(fromHost));
                }

                if (args.GetValueForArgument(B, out string toIDStr) && (toIDStr.Length > 0))
                {
                    HostID toHost = netManager.Table.Resolve(toIDStr, Address.FullyMasked).HostID;
                    // A B host that fails to resolve, or that equals A, is ignored rather than
                    // reported, so only the A filter applies; for example, A=5 and B=5 lists every
                    // connection at host 5.
                    if ((!toHost.Equals(HostID.Default)) && (!toHost.Equals(fromHost)))
                    {
                        connections = connections.Where((conn) => (conn.NetID.TerminatesAtHost(toHost)));
                    }
                }

                if (args.GetValueForArgument(classification, out string classType))
                {
                    // Matches the classification by exact, case-sensitive comparison of its string
                    // form.
                    connections = connections.Where((conn) => conn.Classification.ToString().Equals(classType));
                }

                // Applied only when the signal value parses as a Signals enum value.
                if (args.GetEnumValueForArgument(signal, out Signals chkSigTypes))
                {
                    connections = connections.Where((conn) => conn.CarriesSignalTypes(chkSigTypes));
                }

                if (args.GetEnumValueForArgument(redundancy, out NetworkTypes.IODevice.RedundancyRank rank))
                {
                    connections = connections.Where((conn) => conn.Redundancy.Equals(rank));
                }

                // Verbose depends only on whether the switch is present; it takes no value.
                bool verboseout = args.ArgumentIsPresent(verbose);

                printer.Print(connections, verboseout);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Encountered an error printing static connections: {ex.Message}");
            }
        }
    }

}
