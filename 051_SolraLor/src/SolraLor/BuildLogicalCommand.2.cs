/*
 * Implements the logical BUILD command. It turns a comma-separated list of domain names into
 * ordered address sets, one per carried-signal group, and registers a new LogicalDevice built from
 * them. Only domains that carry signals take part, and the outcome of registration is reported on
 * the console.
 */
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Logicals;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace SolraLor
{
    [Export(typeof(LogicalsCommand))]
    internal sealed class BuildLogicalCommand : LogicalsCommand
    {
        const string NameArgument = "name";
        const string DomainNamesArgument = "domainNames";

        readonly LogicalDevicesRegistry registry;
        readonly DomainsManager domains;

        [ImportingConstructor]
        private BuildLogicalCommand([Import] LogicalDevicesRegistry registry,
                              [Import] DomainsManager domains)
        {
            this.registry = registry;
            this.domains = domains;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("BUILD",
                               "Builds a logical device as specified.",
                               Execute,
                               new MandatoryArgument(NameArgument,
                                                     "Name of the new logical device."),
                               new MandatoryArgument(DomainNamesArgument,
                                                     "Full domain names of components to be " +
                                                     "added to the logical, in order and comma separated."));
            }
        }

        void Execute(UserArgumentValues args)
        {
            try
            {
                string newName;
                // A missing name or component list ends the command without printing anything.
                if (!args.GetValueForArgument(NameArgument, out newName))
                    return;

                string components;
                if (!args.GetValueForArgument(DomainNamesArgument, out components))
                    return;

                // BuildMemory resolves the list, and domains that are not ICarriesSignals are
                // dropped. The rest are grouped by CarriedSignals, and within each group members
                // are numbered 0, 1, 2 in list order to key an OrderedAddressSet. For "a,b,c",
                // where a and c carry the same signals and b carries others, this yields {0:a,
                // 1:c} and {0:b}, with groups in order of first appearance.
                OrderedAddressSet[] domainSets = ConfigDesignerActivityService.BuildMemory(components,
                                                                   domains,
                                                                   IoStyle.DefaultCommandLike)
                                                         .Where(domain => domain is ICarriesSignals)
                                                         .GroupBy(domain => ((ICarriesSignals)domain).CarriedSignals)
                                                         .Select(domainGroup =>
                                                            domainGroup.Select((domain, index) =>
                                                                new { domain, index = (ushort)index }))
                                                         .Select(component =>
                                                            component.ToDictionary(c => c.index, c => c.domain))
                                                         .Select(indexedDomains => new OrderedAddressSet(indexedDomains))
                                                         .ToArray();

                // The array is empty when nothing resolved or when no resolved domain carries
                // signals, and in that case no device is built.
                if (domainSets.Length == 0)
                {
                    Console.WriteLine("No suitable domains resolved from {0}.", components);

                    return;
                }

                // The device is created with a default HostID. The registry returns the logical
                // device's address, and a null return is treated as failure.
                LogicalDevice device = new LogicalDevice(newName, domainSets, default(HostID));
                Address logicalDomain = registry.RegisterLogicalDevice(device);

                if (logicalDomain != null)
                    Console.WriteLine("Registered new logical device {0}.", newName);
                else
                    Console.WriteLine("Failed to register new logical device {0}.", newName);
            }
            catch (Exception e)
            {
                // Exceptions from resolution, set construction or registration are caught and
                // reported by their message.
                Console.WriteLine("Error running command: {0}", e.Message);
            }
        }
    }
}
