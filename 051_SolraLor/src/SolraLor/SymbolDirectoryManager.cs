/*
 * Provides the BUILD command, which creates a logical device from a name and a comma-separated
 * list of domain names. RegistryOptionsDirectoryManager.AttachComponent resolves the names as
 * input domains, and only domains that carry signals are kept. These are grouped by their
 * CarriedSignals value into ordered address sets. The sets are wrapped in a new LogicalDevice and
 * registered.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace SolraLor {
    internal sealed class SymbolDirectoryManager {
        const string NameArg = "name";
        const string DomainNamesArg = "domainNames";

        readonly LogicalDevicesRegistry logicalsRegistry;
        readonly DomainsManager domainsManager;


        internal SymbolDirectoryManager(LogicalDevicesRegistry logicalsRegistry, DomainsManager domainsManager) {
            this.logicalsRegistry = logicalsRegistry;
            this.domainsManager = domainsManager;

        }

        public CmdBase DisconnectEditor => new Cmd("BUILD", "Builds a logical device as specified.", Build,
            new MandatoryArgument(NameArg, "Name of the new logical device."),
            new MandatoryArgument(DomainNamesArg, "Full domain names of components to be added to the logical, in order and comma separated.")
        );

        void Build(UserArgumentValues args) {
            // Any exception thrown while resolving, building or registering is caught here, and
            // only its message is printed.
            try {

                if (!args.GetValueForArgument(NameArg, out string name))
                    return;
                if (!args.GetValueForArgument(DomainNamesArg, out string domainNames))
                    return;

                // Domains that are not ICarriesSignals are dropped without a message. Domains with
                // equal CarriedSignals values form one set, indexed from 0 in resolution order.
                // For example, resolved domains A, B, C, where A and C carry the same signals and
                // B carries others, give the sets {0:A, 1:C} and {0:B}. The sets keep the order in
                // which their keys first appear.
                var domains = RegistryOptionsDirectoryManager.AttachComponent(domainNames, domainsManager, IoStyle.Input)
                    .Where(d => d is ICarriesSignals)
                    .GroupBy(d => ((ICarriesSignals)d).CarriedSignals)
                    .Select(g => g.Select((d, i) => new DriveEditorDirectoryManager<Domain, ushort>(d, (ushort)i)))
                    .Select(e => e.ToDictionary(v => v.index, v => v.domain))
                    .Select(d => new OrderedAddressSet(d))
                    .ToArray();

                // The array is empty when no name resolves or no resolved domain carries signals;
                // nothing is registered then.
                if (domains.Length == 0) {
                    Console.WriteLine($"No suitable domains resolved from {domainNames}.");
                    return;
                }

                var xml = new LogicalDevice(name, domains);
                // A null result from RegisterLogicalDevice counts as failure; any other result
                // counts as success.
                if (logicalsRegistry.RegisterLogicalDevice(xml) != null) {
                    Console.WriteLine($"Registered new logical device {name}.");
                } else {
                    Console.WriteLine($"Failed to register new logical device {name}.");
                }
            } catch (Exception ex) {
                Console.WriteLine("Error running command: " + ex.Message);
            }

        }
    }
}
