/*
 * Provides the BUILD command, which creates and registers a new logical device from a name and an
 * ordered, comma-separated list of domains. OnBuild turns the list into domains, keeps those
 * implementing ICarriesSignals and groups them by CarriedSignals. It numbers each group's members
 * and wraps each group as an OrderedAddressSet. The sets become a LogicalDevice that is handed to
 * the LogicalDevicesRegistry, and any exception in the body is printed rather than thrown.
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

    internal sealed class ViewEventArgs
    {
        private const string IdentifierOptionKey = "name";
        private const string ComponentsOptionKey = "domainNames";
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly DomainsManager domainsManager;

        internal ViewEventArgs(LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.domainsManager = domainsManager;
        }

        public CmdBase Build
        {
            get
            {
                return new Cmd(
                    "BUILD",
                    "Builds a logical device as specified.",
                    this.OnBuild,
                    new MandatoryArgument(
                        IdentifierOptionKey,
                        "Name of the new logical device."),
                    new MandatoryArgument(
                        ComponentsOptionKey,
                        "Full domain names of components to be added to the logical, in order and comma separated."));
            }
        }

        private void OnBuild(UserArgumentValues args)
        {
            try
            {
                string logicalIdentifier;
                if (!args.GetValueForArgument(IdentifierOptionKey, out logicalIdentifier))
                {
                    return;
                }

                string argNames; // comma separated
                if (!args.GetValueForArgument(ComponentsOptionKey, out argNames))
                {
                    return;
                }

                // Each group gets its own index sequence starting at 0, in input order, and groups
                // appear in order of first appearance. For example, A(x), B(y), C(x) give {0:A,
                // 1:C} and then {0:B}.
                var orderedAddressSets = TreeNodeStack.ConnectConfig(
                    argNames,
                    this.domainsManager)
                    .Where(e => e is ICarriesSignals)
                    .GroupBy(e => ((ICarriesSignals)e).CarriedSignals)
                    .Select(g => g.Select((e, i) => new WindowScope<Domain, ushort>(e, (ushort)i)))
                    .Select(e => e.ToDictionary(c => c.index, c => c.domain))
                    .Select(e => new OrderedAddressSet(e))
                    .ToArray();

                // This is empty when no resolved domain implements ICarriesSignals, for example
                // when none of the names resolve.
                if (orderedAddressSets.Length == 0)
                {
                    Console.WriteLine(
                        string.Format("No suitable domains resolved from {0}.", argNames));
                    return;
                }

                var logicalDevice = new LogicalDevice(logicalIdentifier, orderedAddressSets, new HostID());

                // A non-null return from RegisterLogicalDevice counts as success, and null as a
                // failed registration.
                if (this.logicalDevicesRegistry.RegisterLogicalDevice(logicalDevice) != null)
                {
                    Console.WriteLine(
                        string.Format("Registered new logical device {0}.", logicalIdentifier));
                }
                else
                {
                    Console.WriteLine(
                        string.Format("Failed to register new logical device {0}.", logicalIdentifier));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error running command: " + ex.Message);
            }
        }
    }
}
