/*
 * Builds the DYN console command. Its handler takes every port in the dynamic ports registry and,
 * if an Id argument is given, keeps only the ports of the host that Id resolves to through the net
 * manager's table. It then prints the result with the shared terminals printer, and any exception
 * raised along the way is reported on the console instead of being propagated.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using System;
using System.Linq;

namespace SolraLor
{
    /// <summary>
    /// Implements the 'Connections' command.
    /// </summary>
    internal sealed class BuilderTreeDatabaseEditor
    {
        /// <summary>
        /// Name of the parameter option for address.
        /// </summary>
        private const string AddressParamName = "Id";

        private readonly NetManager _netManager;
        private readonly DynamicPortsRegistry _dynamicPorts;
        private readonly TerminalsPrinter _terminalsPrinter;

        /// <summary>
        /// Ctor.
        /// </summary>
        internal BuilderTreeDatabaseEditor(NetManager netManager, DynamicPortsRegistry dynamicPorts, TerminalsPrinter terminalsPrinter)
        {
            _netManager = netManager;
            _dynamicPorts = dynamicPorts;
            _terminalsPrinter = terminalsPrinter;
        }

        /// <summary>
        /// Description of the level command block.
        /// </summary>
        public CmdBase BatchBuildMemory
        {
            get
            {
                // A new Cmd is built on each read of this property, and its handler is bound to
                // this instance's ShowDynamicPorts.
                return new Cmd
                    (
                        "DYN",
                        "Show dynamic connection ports registered against devices.",
                        ShowDynamicPorts,
                        //Optional
                        new OptionalArgument
                            (
                            AddressParamName,
                            "ID of the device to filter by {0}",
                            "(numerical Host ID OR a name string)"
                            )
                    );
            }
        }

        private void ShowDynamicPorts(UserArgumentValues userArguments)
        {
            try
            {
                var portsToShow = _dynamicPorts.AllRegisteredDynamicPorts.AsEnumerable();

                // hostId
                string hostIdText;
                // An empty Id value is treated like an absent one, so all registered ports are
                // shown.
                if (userArguments.GetValueForArgument(AddressParamName, out hostIdText) && hostIdText.Length > 0)
                {
                    var hostId = _netManager.Table.Resolve(hostIdText, Address.FullyMasked).HostID;
                    // A resolved HostID equal to HostID.Default is treated as a failure to
                    // resolve: the command prints a message and shows nothing.
                    if (hostId.Equals(HostID.Default))
                    {
                        Console.WriteLine(string.Format("Failed to resolve host {0}.", hostIdText));
                        return;
                    }

                    // This filter is deferred, so the comparison runs only when the printer
                    // enumerates the sequence, which still happens inside the try block.
                    portsToShow = portsToShow.Where(port => port.HostID.Equals(hostId));
                }

                _terminalsPrinter.Print(portsToShow);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error printing connections: " + ex.Message);
            }
        }
    }
}
