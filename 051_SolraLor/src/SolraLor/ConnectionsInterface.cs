/*
 * Builds the connections command level for the command interpreter, with one subcommand for static
 * connections and one for dynamic ports registered per device. ConnectionsInterface creates both
 * handlers once and hands them the shared NetManager; the dynamic handler also gets the port
 * registry and the terminals printer. The level is exposed through ConnectionsCmd. When either
 * subcommand runs, it resolves any host arguments through the network table and narrows a lazy
 * query one filter at a time. It then passes that query to a printer, and any exception is caught
 * and written to the console instead of being propagated.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor {
    internal class ConnectionsInterface {
        // Constructor
        internal ConnectionsInterface(NetManager netManager, DynamicPortsRegistry dynamicPorts, TerminalsPrinter terminalsPrinter) {
            var dynConnections = new DynamicConnectionsCmdLevel(netManager, dynamicPorts, terminalsPrinter);
            // The DYN subcommand is added before STATic, and each handler keeps its injected
            // references for later Execute calls.
            m_ConnectionsLevel.AddCmd(dynConnections.DynamicCmd);

            var staticConnections = new StaticConnectionsCmdLevel(netManager);
            m_ConnectionsLevel.AddCmd(staticConnections.StaticCmd);
        }

        // Fields
        private readonly CmdLevel m_ConnectionsLevel
            = new CmdLevel("CONNections", "Commands that interrogate connections on the network.");
        /// <summary>
        /// Passed to OptionalArgument after help text that contains a {0} placeholder, so both
        /// handlers share the same wording.
        /// </summary>
        public const string HelpTagAddressOrDomain = "(dot-separated, numerical address OR domain name)";
        public const string HelpTagHostNameOrID = "(numerical Host ID OR a name string)";

        // Public properties
        /// <summary> Commands associated with this level. </summary>
        public CmdBase ConnectionsCmd { get { return m_ConnectionsLevel; } }

    } // class ConnectionsInterface

    /// <summary> CmdLevel for static connections info. </summary>
    internal sealed class StaticConnectionsCmdLevel {
        // Private fields and runtime tags
        private readonly NetManager m_NetManager;
        private readonly ConnectionsPrinter m_ConnectionsPrinter;
        private const string tagFrom = "A";
        private const string tagTo = "B";
        private const string tagClassification = "classification";
        private const string tagSignal = "signal";
        private const string tagRedundancy = "redundancy";
        private const string tagVerbose = "verbose";

        // Constructors
        internal StaticConnectionsCmdLevel(NetManager netManager) {
            m_NetManager = netManager;
            // The printer is built once per handler and reused by every STATic execution.
            m_ConnectionsPrinter = new ConnectionsPrinter(netManager);
        }


        /// <summary> The cmd. </summary>
        public CmdBase StaticCmd { get {
            // A new Cmd is built on each read of this property; the constructor of
            // ConnectionsInterface reads it once when it registers the subcommand.
            return new Cmd("STATic", "Show static connections between devices.",
                Execute,
                new OptionalArgument(tagFrom, "From device {0}.", ConnectionsInterface.HelpTagHostNameOrID),
                new OptionalArgument(tagTo, "To device {0}.", ConnectionsInterface.HelpTagHostNameOrID),
                new SwitchValueArgument('c', tagClassification, "Classification of the connection."),
                new SwitchValueArgument('s', tagSignal, "Signals supported by the connection(s)."),
                new SwitchValueArgument('r', tagRedundancy, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                new SwitchArgument('v', tagVerbose, "Display verbose information instead of a summary."));
        } }

        // Implementation (last because implementation is long)
        private void Execute(UserArgumentValues arguments) {
            // Setup
            try {
                // The same delegate variable is reused, but each lambda captures its own local
                // (masterID, slaveID, category and so on), so chained Where calls combine as AND.
                // Nothing is filtered until the printer enumerates conns.
                Func<Connection,bool> filter;
                var conns = m_NetManager.Table.Connections;
                // masterID stays Default when A is absent, which lets the B check below compare
                // against it without a separate flag.
                HostID masterID = HostID.Default;
                if (arguments.GetValueForArgument(StaticConnectionsCmdLevel.tagFrom, out string master)) {
                    // A Default HostID from Resolve means the name or ID was not found, so the
                    // command stops without printing.
                    masterID = m_NetManager.Table.Resolve(master, Address.FullyMasked).HostID;
                    if (masterID.Equals(HostID.Default)) {
                        Console.WriteLine("Could not resolve Host '" + master + "'");
                        return;
                    }

                    // Connections that have the specified master device at either end
                    filter = conn => conn.NetID.TerminatesAtHost(masterID);
                    // This keeps connections that end at host A, whichever end that is.
                    conns = conns.Where(filter);
                }

                // Get source
                if (arguments.GetValueForArgument(StaticConnectionsCmdLevel.tagTo, out string slave) && slave.Length > 0) {
                    HostID slaveID = m_NetManager.Table.Resolve(slave, Address.FullyMasked).HostID;
                    // An unresolvable B, or a B that equals A, is silently ignored rather than
                    // aborting. For example, A=Device-5 with B=Device-5 applies only A's filter
                    // and lists every connection of Device-5.
                    if (!slaveID.Equals(HostID.Default) && !slaveID.Equals(masterID)) {
                        filter = conn => conn.NetID.TerminatesAtHost(slaveID);
                        conns = conns.Where(filter);
                    }
                }

                // Get category
                if (arguments.GetValueForArgument(StaticConnectionsCmdLevel.tagClassification, out string category)) {
                    // This compares the enum's name with the exact user text using string.Equals,
                    // so matching is case-sensitive and the value must spell the enum member.
                    filter = conn => conn.Classification.ToString().Equals(category);
                    conns = conns.Where(filter);
                }

                // Get signal types
                if (arguments.GetEnumValueForArgument(StaticConnectionsCmdLevel.tagSignal, out Signals signalTypes))
                {
                    // The parsed Signals value goes to CarriesSignalTypes, which decides how a
                    // connection's signals are tested against it.
                    filter = conn => conn.CarriesSignalTypes(signalTypes);
                    conns = conns.Where(filter);
                }

                // Get redundancy
                if (arguments.GetEnumValueForArgument(StaticConnectionsCmdLevel.tagRedundancy, out RedundancyRank redundancy))
                {
                    // RedundancyRank is parsed by GetEnumValueForArgument, so a value that does
                    // not parse just leaves this filter out.
                    filter = conn => conn.Redundancy.Equals(redundancy);
                    conns = conns.Where(filter);
                }

                // The verbose switch takes no value; only its presence matters.
                bool verbose = arguments.ArgumentIsPresent(tagVerbose);
                m_ConnectionsPrinter.Print(conns, verbose);
            }
            catch (Exception e) {
                // Only the message is shown, so the stack trace is lost and no partial output is
                // rolled back.
                Console.WriteLine("Encountered an error printing static connections: " + e.Message);
            }
        }

    } // class StaticConnectionsCmdLevel



    /// <summary>
    /// Command level for dynamic ports and connections.
    /// </summary>
    internal sealed class DynamicConnectionsCmdLevel {
        // Private fields and runtime tags
        private readonly NetManager m_NetManager;
        private readonly DynamicPortsRegistry m_DynamicPorts;
        private readonly TerminalsPrinter m_TerminalsPrinter;
        private const string tagDeviceId = "Id";

        // Constructor
        internal DynamicConnectionsCmdLevel(NetManager netManager, DynamicPortsRegistry dynamicPorts, TerminalsPrinter terminalsPrinter) {
            m_NetManager = netManager;
            m_DynamicPorts = dynamicPorts;
            m_TerminalsPrinter = terminalsPrinter;
        }

        /// <summary> The cmd. </summary>
        public CmdBase DynamicCmd { get {
            return new Cmd("DYN", "Show dynamic connection ports registered against devices.",
                Execute,
                new OptionalArgument(tagDeviceId, "ID of the device to filter by {0}", ConnectionsInterface.HelpTagHostNameOrID));
        } }

        private void Execute(UserArgumentValues arguments) {
            try {
                // AsEnumerable types the variable as IEnumerable so the filtered Where result can
                // be assigned back to it.
                var filteredConnections = m_DynamicPorts.AllRegisteredDynamicPorts.AsEnumerable();

                // An empty Id counts as absent and lists every registered dynamic port.
                if (arguments.GetValueForArgument(tagDeviceId, out string deviceIdentifier) && deviceIdentifier.Length > 0) {
                    // CONNection DYN Device-5
                    HostID deviceId = m_NetManager.Table.Resolve(deviceIdentifier, Address.FullyMasked).HostID;
                    if (deviceId.Equals(HostID.Default)) {
                        // An unresolved Id prints an error and returns, unlike an unresolvable B
                        // in STATic, which is ignored.
                        Console.WriteLine($"Failed to resolve host {deviceIdentifier}.");
                        return;
                    }

                    // This keeps only the ports whose HostID equals the resolved device.
                    filteredConnections = filteredConnections.Where(t => t.HostID.Equals(deviceId));
                }

                // The query is still lazy here, so a failure inside the registry enumeration
                // surfaces during printing and is caught below.
                m_TerminalsPrinter.Print(filteredConnections);
            }
            catch (Exception e) {
                Console.WriteLine("Encountered an error printing connections: " + e.Message);
            }
        }

    } // class DynamicConnectionsCmdLevel
} // namespace SolraLor
