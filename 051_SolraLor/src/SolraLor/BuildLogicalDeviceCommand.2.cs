/*
 * Implements the BUILD console command, which assembles a named logical device from a comma
 * separated list of domains and registers it. Execute hands the list to
 * AspectSetMemoryResolver.ProcessIcon and keeps only the domains that carry signals. It splits
 * them into one OrderedAddressSet per distinct CarriedSignals value and passes the resulting array
 * to a new LogicalDevice. Registration goes through the logicals registry, and every outcome,
 * including exceptions, is reported on the console.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Logicals;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    /// <summary>
    /// Builds a new logical device.
    /// </summary>
    [Export(typeof(LogicalsCommand))]
    internal sealed class BuildLogicalDeviceCommand : LogicalsCommand
    {
        private const string NameArgument = "name";

        private const string DomainNamesArgument = "domainNames";

        /// <summary>
        /// The logicals registry.
        /// </summary>
        private readonly LogicalDevicesRegistry logicalsRegistry;

        /// <summary>
        /// The domains.
        /// </summary>
        private readonly DomainsManager domains;

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildLogicalDeviceCommand" /> class.
        /// </summary>
        /// <param name="logicalsRegistry">The logicals registry.</param>
        /// <param name="domains">The domains.</param>
        [ImportingConstructor]
        private BuildLogicalDeviceCommand([Import] LogicalDevicesRegistry logicalsRegistry, [Import] DomainsManager domains)
        {
            this.logicalsRegistry = logicalsRegistry;
            this.domains = domains;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("BUILD", "Builds a logical device as specified.", Execute,
                               new MandatoryArgument(NameArgument, "Name of the new logical device."),
                               new MandatoryArgument(DomainNamesArgument, "Full domain names of components to be added to the logical, in order and comma separated."));
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void Execute(UserArgumentValues args)
        {
            try
            {
                string name;
                // If either argument cannot be read, the command returns silently without printing
                // anything.
                if (!args.GetValueForArgument(NameArgument, out name))
                    return;                

                string domainNames;
                if (!args.GetValueForArgument(DomainNamesArgument, out domainNames))
                    return;

                // Example: resolved domains A, B and C, where A and C carry the same signals and B
                // carries different ones, give the groups [A, C] and [B], because GroupBy keeps
                // first-appearance order. Indices restart at 0 in each group, giving {0: A, 1: C}
                // and {0: B}, so the table is [set(A, C), set(B)]. Domains that do not implement
                // ICarriesSignals are dropped before grouping.
                var logicalTable = AspectSetMemoryResolver.ProcessIcon(domainNames, domains, IoStyle.EnGarde)
                                                      .Where(d => d is ICarriesSignals)
                                                      .GroupBy(d => ((ICarriesSignals)d).CarriedSignals)
                                                      .Select(g => g.Select((d, i) => new ResourceEditorMemoryResolver<Domain, ushort>(d, (ushort)i)))
                                                      .Select(g => g.ToDictionary(t => t.index, t => t.domain))
                                                      .Select(t => new OrderedAddressSet(t))
                                                      .ToArray();
                // An empty table means that nothing resolved or that no resolved domain carries
                // signals. No device is built in that case.
                if (logicalTable.Length == 0)
                {
                    Console.WriteLine("No suitable domains resolved from {0}.", domainNames);
                    return;
                }
  
                var logicalDevice = new LogicalDevice(name, logicalTable);

                // A null result from RegisterLogicalDevice is taken as failure; any non-null
                // result means the device was registered under the given name.
                if (logicalsRegistry.RegisterLogicalDevice(logicalDevice) != null)
                    Console.WriteLine("Registered new logical device {0}.", name);
                else
                    Console.WriteLine("Failed to register new logical device {0}.", name);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error running command: {0}", e.Message);
            }
        }
    }
}
