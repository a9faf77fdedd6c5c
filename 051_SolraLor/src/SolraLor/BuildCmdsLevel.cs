/*
 * Defines the BUILD command, which reads a logical device name and a comma-separated list of
 * domain names, then processes the domains returned by ConfigTableGroupAttribute.CloseActivator.
 * Domains that carry signals are grouped by signal type into ordered address sets, and a new
 * LogicalDevice built from those sets is registered with the shared registry. The registry and the
 * domain directory come from the constructor and are used only when the command runs. Outcomes and
 * errors are reported on the console.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal sealed class BuildCmdsLevel
    {
        // NOTE: Field names are used as argument names in the CMD tree.
        private const string name = "name";

        private const string domainNames = "domainNames";

        private readonly LogicalDevicesRegistry logicsRegistry;
        private readonly DomainsManager directory;

        internal BuildCmdsLevel(LogicalDevicesRegistry logicsRegistry, DomainsManager directory)
        {
            this.logicsRegistry = logicsRegistry;
            this.directory = directory;
        }

        public CmdBase AddCmd
        {
            get
            {
                return new Cmd(
                    "BUILD",
                    "Builds a logical device as specified."
                   , BuildLogical
                   , new MandatoryArgument(name, "Name of the new logical device.")
                   , new MandatoryArgument(domainNames, "Full domain names of components to be added to the logical, in order and comma separated.")
                );
            }
        }

        /// <summary>
        /// Returns without output when either argument has no value. Any exception from resolution
        /// or registration is caught and printed, so a failing BUILD does not propagate out of the
        /// handler.
        /// </summary>
        private void BuildLogical(UserArgumentValues userArgs)
        {
            try {

                string logicalName;
                if (!userArgs.GetValueForArgument(name, out logicalName))
                {
                    return;
                }

                string domainsDelim;
                if (!userArgs.GetValueForArgument(domainNames, out domainsDelim))
                {
                    return;
                }

                // Resolve the domains, keep those that carry signals and group
                // them by signal type into OrderedAddressSets.
                var addressSets = ConfigTableGroupAttribute.CloseActivator(domainsDelim, directory, RoutingAssignerArgs.IoStyle.Default)
                    .Where(d => d is ICarriesSignals)
                    .GroupBy(d => ((ICarriesSignals)d).CarriedSignals)
                    .Select(
                        grp =>
                            grp.Select((d, i) => new OptionsResolverGroupAttribute<Domain, ushort>(d, (ushort)i)).ToDictionary(
                                domainIndex => domainIndex.index,
                                domainIndex => domainIndex.domain))
                    .Select(domainsIndexed => new OrderedAddressSet(domainsIndexed)).ToArray();

                // Each signal group becomes one set, and its domains are indexed from 0 in the
                // order they appear within that group. For example, domains A, B and C, where A
                // and C share a signal type, give two sets: {0:A, 1:C} and {0:B}. Zero sets means
                // no resolved domain carried signals.
                if (addressSets.Length == 0)
                {
                    Console.WriteLine(string.Format("No suitable domains resolved from {0}.", domainsDelim));
                    return;
                }

                // Command-line driven requests are unable to specify the members of 
                // the HostIDSet (ie attach devices to a specific parent).
                var newSpec = new LogicalDevice(logicalName, addressSets, default(HostID));

                // Register new named logical device.
                if (logicsRegistry.RegisterLogicalDevice(newSpec) != null)
                {
                    // A null return from RegisterLogicalDevice counts as failure, and any non-null
                    // result counts as success.
                    Console.WriteLine(string.Format("Registered new logical device {0}.", logicalName));
                }
                else
                {
                    Console.WriteLine(string.Format("Failed to register new logical device {0}.", logicalName));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error running command: {0}", ex.Message));
            }
        }
    }
}
