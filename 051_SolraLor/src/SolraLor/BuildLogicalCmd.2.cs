/*
 * Defines the BUILD console command, which reads a device name and a comma separated list of
 * domain names, resolves those names to domains, and registers a new logical device built from
 * them in the LogicalDevicesRegistry. The resolved domains are grouped by the signals they carry.
 * Each group becomes one OrderedAddressSet whose keys are the domains' positions within that
 * group. Outcomes and any exception are reported on the console rather than passed back to the
 * caller.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using System;
using System.Linq;

namespace SolraLor
{
    internal sealed class BuildLogicalCmd
    {
        /// <summary>
        /// Argument names shared by the Command definition and Execute, so the lookups in Execute
        /// match the arguments the command declares.
        /// </summary>
        private const string NameArg = "name";
        private const string DomainNamesArg = "domainNames";
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly DomainsManager domainsManager;

        internal BuildLogicalCmd(LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.domainsManager = domainsManager;
        }

        /// <summary>
        /// A new Cmd is built each time this is read, with Execute bound as its delegate, so the
        /// command uses this instance's registry and domains manager when it runs.
        /// </summary>
        public CmdBase Command
        {
            get
            {
                return new Cmd(cmd: "BUILD",
                               description: "Builds a logical device as specified.",
                               cmdArgsDelegate: Execute,
                               arguments: new Argument[]
                               {
                                    new MandatoryArgument(argumentName: NameArg,
                                                          description: "Name of the new logical device.",
                                                          formatArgs: Array.Empty<object>()),
                                    new MandatoryArgument(argumentName: DomainNamesArg,
                                                          description: "Full domain names of components to be added to the logical, in order and comma separated.",
                                                          formatArgs: Array.Empty<object>())
                               });
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                // A false return from either lookup ends the command silently, with nothing
                // registered and no message printed.
                if (!args.GetValueForArgument(argumentName: NameArg,
                                              value: out string name))
                {
                    return;
                }

                if (!args.GetValueForArgument(argumentName: DomainNamesArg,
                                              value: out string domainNames))
                {
                    return;
                }

                // Domains that do not implement ICarriesSignals are dropped, the rest are grouped
                // by their CarriedSignals value, and each group is numbered from 0 in listed
                // order. For example, with A,B,C listed, where A and C carry one signal set and B
                // another, this gives two sets: {0:A, 1:C} and {0:B}. Numbering restarts in every
                // group, so keys within one dictionary do not collide.
                OrderedAddressSet[] orderedAddressSets = AddinDesignerPaneEditor.ListDomain(names: domainNames,
                                                                                            domainsManager: domainsManager,
                                                                                            ioStyle: RoutingAssignerArgs.IoStyle.Passive)
                                                                                .Where(domain => domain is ICarriesSignals)
                                                                                .GroupBy(domain => ((ICarriesSignals)domain).CarriedSignals)
                                                                                .Select(group => group.Select((domain, index) => new BitmapInfoPaneEditor<Domain, ushort>(domain, (ushort)index)))
                                                                                .Select(indexed => indexed.ToDictionary(entry => entry.index, entry => entry.domain))
                                                                                .Select(addresses => new OrderedAddressSet(addresses))
                                                                                .ToArray();
                // Reached when no name resolved, or when none of the resolved domains carries
                // signals; no device is created then.
                if (orderedAddressSets.Length == 0)
                {
                    Console.WriteLine("No suitable domains resolved from " + domainNames + ".");

                    return;
                }

                LogicalDevice logicalDevice = new LogicalDevice(name: name,
                                                                orderedAddressSets);

                // A null return from RegisterLogicalDevice is treated as a refused registration.
                if (logicalDevicesRegistry.RegisterLogicalDevice(logicalDevice: logicalDevice) is not null)
                {
                    Console.WriteLine("Registered new logical device " + name + ".");
                }
                else
                {
                    Console.WriteLine("Failed to register new logical device " + name + ".");
                }
            }
            catch (Exception e)
            {
                // Any exception from resolving, grouping or registering is reduced to its message
                // here instead of propagating out of the handler.
                Console.WriteLine("Error running command: " + e.Message);
            }
        }
    }
}
