/*
 * Provides the BUILD console command, which creates a logical device from a name and a
 * comma-separated list of domain names. Execute reads both arguments and resolves the names to
 * domains through RegistryScopeDriveConverter.OrderResource. It keeps only domains that carry
 * signals and groups them by their carried signals. Each group becomes an OrderedAddressSet keyed
 * by position within the group. The sets form the components of a new LogicalDevice, which is
 * registered with the registry, and the outcome is printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace SolraLor {
    internal sealed class DirectorySettingsDriveConverter {

        private const string NameArgument = "name";
        private const string DomainNamesArgument = "domainNames";

        private readonly LogicalDevicesRegistry logicalDevices;
        private readonly DomainsManager domains;

        internal DirectorySettingsDriveConverter(LogicalDevicesRegistry logicalDevices, DomainsManager domains) {
            this.logicalDevices = logicalDevices;
            this.domains = domains;
        }

        /// <summary>
        /// Each read of this property builds a new Cmd that is bound to Execute.
        /// </summary>
        public CmdBase SortVector =>
            new Cmd("BUILD"
                , "Builds a logical device as specified."
                , Execute
                , new MandatoryArgument(NameArgument, "Name of the new logical device.")
                , new MandatoryArgument(DomainNamesArgument, "Full domain names of components to be added to the logical, in order and comma separated.")
            );

        private void Execute(UserArgumentValues arguments) {
            // Any exception from resolving, building or registering is caught below and printed,
            // so it never escapes the command.
            try {
                string name;
                // If an argument has no value, the command returns without printing anything.
                if (!arguments.GetValueForArgument(NameArgument, out name)) {
                    return;
                }
                string names;
                if (!arguments.GetValueForArgument(DomainNamesArgument, out names)) {
                    return;
                }
                // Domains resolving to A and B (same signals) and then C (other signals) give two
                // sets, {0:A, 1:B} and {0:C}. GroupBy keeps groups in first-appearance order. The
                // indexes restart at 0 in each group and are cast to ushort.
                OrderedAddressSet[] components = RegistryScopeDriveConverter.OrderResource(names, this.domains, RoutingAssignerArgs.IoStyle.Unspecified)
                        .Where(domain => domain is ICarriesSignals)
                        .GroupBy(domain => ((ICarriesSignals)domain).CarriedSignals)
                        .Select(group => group.Select((domain, i) => new { domain, index = (ushort)i }))
                        .Select(payloads => payloads.ToDictionary(payload => payload.index, payload => payload.domain))
                        .Select(indexed => new OrderedAddressSet(indexed))
                        .ToArray();

                // Reached when no name resolves, or when none of the resolved domains carries
                // signals.
                if (components.Length == 0) {
                    Console.WriteLine("No suitable domains resolved from " + names + ".");
                    return;
                }

                var device = new LogicalDevice(name, components);

                // A null result from RegisterLogicalDevice is treated as a failed registration.
                if (this.logicalDevices.RegisterLogicalDevice(device) != null) {
                    Console.WriteLine("Registered new logical device " + name + ".");
                } else {
                    Console.WriteLine("Failed to register new logical device " + name + ".");
                }
            } catch (Exception e) {
                Console.WriteLine("Error running command: " + e.Message);
            }
        }
    }
}
