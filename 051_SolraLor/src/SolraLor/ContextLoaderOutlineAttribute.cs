/*
 * Defines a "BUILD" command that creates a logical device from a name and a comma-separated list
 * of domain names. SearchActivity, imported from ContextResolverOutlineAttribute, resolves the
 * names against the domains manager. Domains that carry signals are grouped by the signals they
 * carry. Each group becomes one OrderedAddressSet, and the sets together form the new
 * LogicalDevice that is registered. Any exception is caught and printed rather than passed to the
 * command interpreter.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using System;
using System.Linq;
using static SolraLor.ContextResolverOutlineAttribute;

namespace SolraLor
{
    internal sealed class ContextLoaderOutlineAttribute
    {
        private const string NameArgument = "name";
        private const string DomainNamesArgument = "domainNames";

        private readonly LogicalDevicesRegistry registry;
        private readonly DomainsManager domainsManager;

        internal ContextLoaderOutlineAttribute(LogicalDevicesRegistry registry, DomainsManager domainsManager)
        {
            this.registry = registry;
            this.domainsManager = domainsManager;
        }

        public CmdBase CopyBuilder =>
            new Cmd("BUILD", "Builds a logical device as specified.", BuildLogicalDevice, new MandatoryArgument(NameArgument, "Name of the new logical device."), new MandatoryArgument(DomainNamesArgument, "Full domain names of components to be added to the logical, in order and comma separated."));

        private void BuildLogicalDevice(UserArgumentValues arguments)
        {
            try
            {
                if (!arguments.GetValueForArgument(NameArgument, out string name))
                    return;
                if (!arguments.GetValueForArgument(DomainNamesArgument, out string domainNames))
                    return;
                // Domains that do not implement ICarriesSignals are dropped silently. Within each
                // group the domains are indexed 0, 1, … in resolved order. Example: A and C carry
                // X and B carries Y, so the result is two sets, {0→A, 1→C} and {0→B}.
                var addresses = SearchActivity(domainNames, domainsManager)
                                    .Where(domain => domain is ICarriesSignals)
                                    .GroupBy(domain => ((ICarriesSignals)domain).CarriedSignals)
                                    .Select(group => group.Select((domain, index) => new ProjectQueueOutlineAttribute<Domain, ushort>(domain, (ushort)index)))
                                    .Select(entries => entries.ToDictionary(entry => entry.index, entry => entry.domain))
                                    .Select(map => new OrderedAddressSet(map))
                                    .ToArray();

                // The result is empty when no names resolve or when none of the resolved domains
                // carry signals.
                if (addresses.Length == 0)
                {
                    Console.WriteLine($"No suitable domains resolved from {domainNames}.");
                    return;
                }

                var logical = new LogicalDevice(name, addresses);
                // A non-null return from RegisterLogicalDevice is treated as success.
                if (registry.RegisterLogicalDevice(logical) != null)
                    Console.WriteLine($"Registered new logical device {name}.");
                else
                    Console.WriteLine($"Failed to register new logical device {name}.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error running command: " + ex.Message);
            }
        }
    }
}
