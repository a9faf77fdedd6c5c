/*
 * Defines the BUILD command, which turns a name and a comma-separated list of domain names into a
 * registered logical device. The names are resolved through
 * BuilderEventArgsConditionSet.HideEmulator. Only domains that carry signals are kept, and they
 * are grouped by their carried signals. Each group becomes an OrderedAddressSet keyed by position.
 * The new device gets a default HostID and is handed to the registry.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class ConnectionAttributeConditionSet
    {
        private const string NameArgument = "name";
        private const string DomainNamesArgument = "domainNames";
        
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly DomainsManager domainsManager;
        internal ConnectionAttributeConditionSet(LogicalDevicesRegistry registry, DomainsManager manager)
        {
            logicalDevicesRegistry = registry;
            domainsManager = manager;
        }

        public CmdBase OpenIcon
        {
            get
            {
                return new Cmd("BUILD", "Builds a logical device as specified.", BuildLogicalDevice,
                               new MandatoryArgument(NameArgument, "Name of the new logical device."),
                               new MandatoryArgument(DomainNamesArgument, "Full domain names of components to be added to the logical, in order and comma separated."));
            }
        }

        private void BuildLogicalDevice(UserArgumentValues args)
        {
            try
            {
                // If either argument is missing, the command returns without printing anything.
                if (!args.GetValueForArgument(NameArgument, out string name)) return;
                if (!args.GetValueForArgument(DomainNamesArgument, out string domains)) return;

                // Example: if the names resolve to A, B and C, and A and C carry signals X while B
                // carries Y, the result is two sets, {0:A, 1:C} and {0:B}. GroupBy keeps both the
                // order of first appearance and the order within each group. The ushort index
                // restarts at zero in each group.
                var addresses = BuilderEventArgsConditionSet.HideEmulator(domains, domainsManager, IoStyle.Any).Where(d => d is ICarriesSignals).GroupBy(d => ((ICarriesSignals)d).CarriedSignals).Select(group => group.Select((domain, i) => new {domain = domain, index = (ushort)i})).Select(group => group.ToDictionary(entry => entry.index, entry => entry.domain)).Select(dict => new OrderedAddressSet(dict)).ToArray();

                // No sets means either nothing resolved or none of the resolved domains carries
                // signals.
                if (addresses.Length == 0)
                {
                    Console.WriteLine($"No suitable domains resolved from {domains}.");
                    return;
                }
                var device = new LogicalDevice(name, addresses, default(HostID));
                // A non-null return from RegisterLogicalDevice is treated as success.
                if (logicalDevicesRegistry.RegisterLogicalDevice(device) != null) Console.WriteLine("Registered new logical device " + name + "."); else Console.WriteLine("Failed to register new logical device " + name + ".");
            } catch (Exception ex) { Console.WriteLine("Error running command: " + ex.Message); }
        }
    }
}
