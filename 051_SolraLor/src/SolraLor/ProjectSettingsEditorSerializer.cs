/*
 * Builds the BUILD console command, which creates a logical device from a name and a
 * comma-separated list of domain names. The names are resolved into domains, only domains carrying
 * signals are kept, and these are grouped by the signals they carry; each group becomes one
 * ordered address set keyed by the domains' positions within the group. The resulting device is
 * then registered, and errors anywhere in resolving or registering are caught and printed.
 */
namespace SolraLor
{
    using System;
    using System.Linq;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;
    using PRIRORA.NetworkTypes.RoutingAssignerArgs;

    /// <summary>
    /// Provides command line for building a new logical device.
    /// </summary>
    internal sealed class ProjectSettingsEditorSerializer
    {
        private const string NameArgument = "name";
        private const string DomainNamesArgument = "domainNames";

        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly DomainsManager domainsManager;

        internal ProjectSettingsEditorSerializer(LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.domainsManager = domainsManager;
        }

        public CmdBase LoadMenu => new Cmd(
            "BUILD",
            "Builds a logical device as specified.",
            this.BuildLogicalDevice,
            new MandatoryArgument(ProjectSettingsEditorSerializer.NameArgument, "Name of the new logical device."),
            new MandatoryArgument(
                ProjectSettingsEditorSerializer.DomainNamesArgument,
                "Full domain names of components to be added to the logical, in order and comma separated."));

        private void BuildLogicalDevice(UserArgumentValues arguments)
        {
            try
            {
                if (!arguments.GetValueForArgument(ProjectSettingsEditorSerializer.NameArgument, out string name))
                {
                    return;
                }

                if (!arguments.GetValueForArgument(
                    ProjectSettingsEditorSerializer.DomainNamesArgument,
                    out string domainNames))
                {
                    return;
                }

                // Example: resolved domains A, B and C carrying X, Y and X give two sets, {0: A,
                // 1: C} for X and {0: B} for Y; GroupBy keeps groups in order of first appearance
                // and members in input order, so the listed order decides the indices.
                OrderedAddressSet[] addressSets = DeploymentQueueEditorSerializer
                    .ChangeProcess(domainNames, this.domainsManager, IoStyle.Automatic)
                    .Where(domain => domain is ICarriesSignals)
                    .GroupBy(domain => ((ICarriesSignals)domain).CarriedSignals)
                    .Select(group => group
                        .Select((domain, index) => new EmulatorTreeEditorSerializer<Domain, ushort>(domain, (ushort)index)))
                    .Select(indexedDomains => indexedDomains.ToDictionary(pair => pair.index, pair => pair.domain))
                    .Select(domainsByIndex => new OrderedAddressSet(domainsByIndex))
                    .ToArray();

                // Reached when nothing resolves or no resolved domain carries signals; in that
                // case no logical device is built.
                if (addressSets.Length == 0)
                {
                    Console.WriteLine($"No suitable domains resolved from {domainNames}.");
                    return;
                }

                LogicalDevice logicalDevice = new LogicalDevice(name, addressSets);
                // A null result from the registry means registration was refused.
                if (this.logicalDevicesRegistry.RegisterLogicalDevice(logicalDevice) != null)
                {
                    Console.WriteLine($"Registered new logical device {name}.");
                }
                else
                {
                    Console.WriteLine($"Failed to register new logical device {name}.");
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine($"Error running command: {exception.Message}");
            }
        }
    }
}
