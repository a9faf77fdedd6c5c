/*
 * Implements a "STATic" console command that lists the static connections in the NetManager's
 * table, narrowed by optional filters. ShowStaticConnections starts from all connections and
 * chains Where clauses for endpoint A, endpoint B, classification, signal and redundancy. None of
 * these run until ConnectionsPrinter enumerates the result. Host text is resolved through the
 * table: an unresolvable A ends the command, while B is applied only when it resolves.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes.IODevice;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.SolraLor
{
    internal sealed class ServerType
    {
        private readonly NetManager netManager;
        private readonly SolraLor.Diagnostics.Connections.ConnectionsPrinter connectionsPrinter;
        /// <summary>
        /// "A" and "B" are the positional endpoint arguments; the remaining names are long switch
        /// forms.
        /// </summary>
        private const string FromArgName = "A";
        private const string ToArgName = "B";
        private const string ClassificationArgName = "classification";
        private const string SignalArgName = "signal";
        private const string RedundancyArgName = "redundancy";
        private const string VerboseArgName = "verbose";

        internal ServerType(NetManager netManager)
        {
            this.netManager = netManager;
            this.connectionsPrinter = new SolraLor.Diagnostics.Connections.ConnectionsPrinter(netManager);
        }
        public CmdBase ReplacePane
        {
            get
            {
                // A new Cmd is created on each read, bound to this instance's handler.
                return new Cmd("STATic",
                               "Show static connections between devices.",
                               ShowStaticConnections,
                               new OptionalArgument(FromArgName, "From device {0}.", "(numerical Host ID OR a name string)"),
                               new OptionalArgument(ToArgName, "To device {0}.", "(numerical Host ID OR a name string)"),
                               new SwitchValueArgument('c', ClassificationArgName, "Classification of the connection."),
                               new SwitchValueArgument('s', SignalArgName, "Signals supported by the connection(s)."),
                               new SwitchValueArgument('r', RedundancyArgName, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                               new SwitchArgument('v', VerboseArgName, "Display verbose information instead of a summary.")
                              );
            }
        }

        private void ShowStaticConnections(UserArgumentValues args)
        {
            try
            {
                IEnumerable<Connection> enumerable = netManager.Table.Connections;

                // HostID.Default stands for "no From host", and the check below also treats
                // Default from Resolve as "not found".
                HostID hostID = HostID.Default;
                if (args.GetValueForArgument(FromArgName, out string a))
                {
                    hostID = netManager.Table.Resolve(a, SolraLor.Address.FullyMasked).HostID;
                    if (hostID.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + a + "'");
                        return;
                    }
                    // Keeps connections whose network id terminates at the From host. The lambda
                    // captures hostID, which is not reassigned afterwards, so the deferred filter
                    // sees this value.
                    enumerable = enumerable.Where(connection => connection.NetID.TerminatesAtHost(hostID));
                }


                // B is skipped when it is empty, unresolved or equal to A. For example, with A and
                // B both naming host 5, only the A filter remains, and it already selects those
                // connections.
                if (args.GetValueForArgument(ToArgName, out string b) && b.Length > 0)
                {
                    HostID hostID2 = netManager.Table.Resolve(b, SolraLor.Address.FullyMasked).HostID;
                    if (!hostID2.Equals(HostID.Default) && !hostID2.Equals(hostID))
                    {
                        enumerable = enumerable.Where(connection => connection.NetID.TerminatesAtHost(hostID2));
                    }
                }

                if (args.GetValueForArgument(ClassificationArgName, out string classification))
                {
                    // The classification is compared by its ToString text using string.Equals,
                    // which is an ordinal, case-sensitive comparison, so the -c text must match
                    // that spelling exactly.
                    enumerable = enumerable.Where(
                        connection => connection.Classification.ToString().Equals(classification));
                }

                if (args.GetEnumValueForArgument(SignalArgName, out Signals signals))
                {
                    // CarriesSignalTypes decides what counts as a match for the parsed Signals
                    // value.
                    enumerable = enumerable.Where(
                        connection => connection.CarriesSignalTypes(signals));
                }

                if (args.GetEnumValueForArgument(RedundancyArgName, out RedundancyRank redundancy))
                {
                    enumerable = enumerable.Where(
                        connection => connection.Redundancy.Equals(redundancy));
                }

                bool verbose = args.ArgumentIsPresent(VerboseArgName);
                // Printing enumerates the whole chain, so an exception thrown inside a filter
                // surfaces here and is caught below.
                this.connectionsPrinter.Print(enumerable, verbose);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error printing static connections: " + ex.Message);
            }
        }
    }
}
