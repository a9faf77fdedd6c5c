/*
 * Provides the "DYN" console command, which prints the registered dynamic ports, optionally only
 * those on a single host. The host filter accepts either a numeric ID or a name, which is resolved
 * through the net manager's table. Resolution failures and any errors are reported on the console
 * instead of being thrown.
 */
namespace SolraLor
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Connections;
    using PRIRORA.SolraLor.Diagnostics.Connections;

    #endregion Using Directives

    internal sealed class StreamFactory
    {
        #region Public Methods and Operators

        /// <summary>
        /// Each read builds a new command object whose single optional Id argument is handled by
        /// ShowDynamicPorts.
        /// </summary>
        public CmdBase SearchResource
        {
            get
            {
                return
                    new Cmd(
                        "DYN", 
                        "Show dynamic connection ports registered against devices.", 
                        this.ShowDynamicPorts, 
                        new Argument[]
                            {
                                new OptionalArgument(
                                    IdArgumentName, 
                                    "ID of the device to filter by {0}", 
                                    new object[] { "(numerical Host ID OR a name string)" })
                            });
            }
        }

        #endregion

        #region Constructors and Destructors

        internal StreamFactory(NetManager netManager, DynamicPortsRegistry dynamicPortsRegistry, TerminalsPrinter terminalsPrinter)
        {
            this.netManager = netManager;
            this.dynamicPortsRegistry = dynamicPortsRegistry;
            this.terminalsPrinter = terminalsPrinter;
        }

        #endregion

        #region Methods

        private void ShowDynamicPorts(UserArgumentValues args)
        {
            try
            {
                IEnumerable<Terminal> ports = this.dynamicPortsRegistry.AllRegisteredDynamicPorts.AsEnumerable();
                string hostText;
                // The filter applies only when Id is given and non-empty; otherwise every
                // registered port is printed.
                if (args.GetValueForArgument(StreamFactory.IdArgumentName, out hostText) && (hostText.Length > 0))
                {
                    HostID hostId = this.netManager.Table.Resolve(hostText, Address.FullyMasked).HostID;
                    // A resolve that yields HostID.Default is treated as failure, and nothing is
                    // printed.
                    if (hostId.Equals(HostID.Default))
                    {
                        Console.WriteLine(string.Format("Failed to resolve host {0}.", hostText));
                        return;
                    }

                    // The filter is deferred and runs only when the printer enumerates the ports.
                    ports = ports.Where(port => port.HostID.Equals(hostId));
                }

                this.terminalsPrinter.Print(ports);
            }
            catch (Exception ex)
            {
                // Any exception, including one from resolving or printing, is reduced to its
                // message so the command never throws.
                Console.WriteLine("Encountered an error printing connections: " + ex.Message);
            }
        }

        #endregion

        #region Constants and Fields

        /// <summary>
        /// The same name is used to declare the argument and to read its value, so both must match.
        /// </summary>
        private const string IdArgumentName = "Id";

        private readonly NetManager netManager;

        private readonly DynamicPortsRegistry dynamicPortsRegistry;

        private readonly TerminalsPrinter terminalsPrinter;

        #endregion
    }
}
