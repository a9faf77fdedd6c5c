/*
 * Provides a "DYN" connections diagnostic that lists the ports registered in DynamicPortsRegistry,
 * optionally narrowed to one host. The host argument is resolved through the NetManager's
 * SearchStream, and a resolved ID equal to HostID.Default counts as unresolved and ends the
 * command with a message. Each remaining port is printed with its decorated name and protocol.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.Utils;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;

namespace SolraLor
{
    [Export(typeof(PRIRORA.SolraLor.Diagnostics.Connections.ConnectionsCommand))]
    internal sealed class GroupTypeBuilderType : PRIRORA.SolraLor.Diagnostics.Connections.ConnectionsCommand
    {
        const String ArgId = "Id";
        private readonly NetManager _netManager;
        private readonly DynamicPortsRegistry _dynamicPorts;

        [ImportingConstructor]
        private GroupTypeBuilderType(NetManager netManager, DynamicPortsRegistry dynPorts)
        {
            _netManager = netManager;
            _dynamicPorts = dynPorts;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "DYN",
                    "Show dynamic connection ports registered against devices.",
                    Snapshot,
                    new OptionalArgument(
                        ArgId,
                        "ID of the device to filter by {0}",
                        HostFormatHelpString));
            }
        }

        private void Snapshot(UserArgumentValues userArgs)
        {
            try
            {
                // AsEnumerable lets the optional Where filter be assigned back to the same
                // variable, and filtering stays lazy until the foreach runs.
                var ports = _dynamicPorts.AllRegisteredDynamicPorts.AsEnumerable();

                String param;
                // An empty value is treated like an absent one, so "Id=" with nothing after it
                // lists the ports for every host.
                if (userArgs.GetValueForArgument(ArgId, out param) && param.Length > 0)
                {
                    var hostId =
                        _netManager.SearchStream.AllocateFileAndClearCommand(param, Address.FullyMasked).HostID;

                    // HostID.Default is the sentinel for a failed lookup, and matching against it
                    // would filter on a meaningless ID.
                    if (hostId.Equals(HostID.Default))
                    {
                        Console.WriteLine("Failed to resolve host {0}.", param);
                        return;
                    }

                    ports = ports.Where(p => p.HostID.Equals(hostId));
                }

                String prettyPrintName;
                CommunicationsProtocol protocol;
                foreach (Terminal port in ports)
                {
                    prettyPrintName = port.ToDecoratedString(_netManager, DecoratedStringFlags.None);

                    // Ports for which GetProtocol returns false are skipped without output, so
                    // fewer lines can appear than ports are registered.
                    if (_dynamicPorts.GetProtocol(port, out protocol))
                    {
                        Console.WriteLine("{0} {1}", prettyPrintName, protocol);
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches errors raised while the lazy filter is enumerated inside the
                // loop.
                Console.WriteLine("Encountered an error printing connections: {0}", ex.Message);
            }

        }
    }
}
