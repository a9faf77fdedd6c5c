using System;
using PRIRORA;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using System.Linq;

namespace SolraLor
{
    /// <summary>
    /// Command class to build logical devices.
    /// </summary>
    sealed class BuildLogicalCmd
    {
        /// <summary>
        /// Arg for the name/label of the logical device.
        /// </summary>
        const string nameArg = "name";
        /// <summary>
        /// Arg for the comma-separated list of domains the logical device will be composed of.
        /// </summary>
        const string domainNamesArg = "domainNames";

        /// <summary>
        /// Devices are registered here and domains are resolved through the manager.
        /// </summary>
        readonly LogicalDevicesRegistry outputRegistry;
        readonly DomainsManager domainManager;

        internal BuildLogicalCmd(LogicalDevicesRegistry registry, DomainsManager manager)
        {
            this.outputRegistry = registry;
            domainManager = manager;
        }

        /// <summary>
        /// Command to be used to build a logical device.
        /// </summary>
        public CmdBase BuildLogicalCmdProperty
            => new Cmd(
                // Name of command.
                "BUILD",
                // Description.
                "Builds a logical device as specified.",
                // Callback when cmd invoked.
                BuildLogicalCmdCallback,
                // Name to be assigned to logical device.
                new MandatoryArgument(
                    nameArg,
                    "Name of the new logical device."
                ),
                // Domains within the module system by which to create a logical device.
                new MandatoryArgument(
                    domainNamesArg,
                    "Full domain names of components to be added to the logical, in order and comma separated."
                )
            );

        /// <summary>
        /// The callback method of the build logical cmd.
        /// </summary>
        /// <param name="argValues">The arg values to the cmd.</param>
        void BuildLogicalCmdCallback(UserArgumentValues argValues)
        {
            try
            {
                // Both arguments are mandatory; a missing one ends the command without output.
                if (!argValues.GetValueForArgument(nameArg, out string logicalDeviceName)) return;
                if (!argValues.GetValueForArgument(domainNamesArg, out string domainNames)) return;

                // Domains that do not carry signals are dropped. The rest are grouped by carried
                // signals, each group indexed from 0 in input order, e.g. inputs A,B,C with A and
                // C sharing signals give {0:A,1:C} and {0:B}. The index is cast to ushort, so a
                // group above 65535 members would wrap.
                OrderedAddressSet[] logicalMembersAddressSets
                    = domainNames
                        .LookupDomains(domainManager, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Input)
                        .Where(d => d is ICarriesSignals)
                        .GroupBy(d => ((ICarriesSignals)d).CarriedSignals)
                        .Select(g => g.Select((d, i) => new { Domain = d, Index = (ushort)i }))
                        .Select(g => g.ToDictionary(o => o.Index, o => o.Domain))
                        .Select(d => new OrderedAddressSet(d))
                        .ToArray();

                // Empty when no name resolves or none carries signals; no device is created then.
                if (logicalMembersAddressSets.Length == 0)
                {
                    Console.WriteLine($"No suitable domains resolved from {domainNames}.");
                    return;
                }

                LogicalDevice newLogicalDevice
                    = new LogicalDevice(
                        logicalDeviceName,
                        logicalMembersAddressSets);

                // A null result from registration is taken as failure.
                if (outputRegistry.RegisterLogicalDevice(newLogicalDevice) != null)
                    Console.WriteLine($"Registered new logical device {logicalDeviceName}.");
                else
                    Console.WriteLine($"Failed to register new logical device {logicalDeviceName}.");
            }
            catch (Exception e)
            {
                // Any exception from lookup, grouping or registration is reported rather than
                // ending the tool.
                Console.WriteLine($"Error running command: {e.Message}");
            }
        }
    }
}
