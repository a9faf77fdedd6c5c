/*
 * Defines the BUILD console command, which assembles a named logical device from a comma-separated
 * list of domain names and registers it. The command getter wires BuildLogicalDevice in as the
 * handler. The handler reads both mandatory arguments, turns the resolved signal-carrying domains
 * into ordered address sets, constructs a LogicalDevice and reports the registry's answer on the
 * console.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    internal sealed class ActionSetPluginEventArgs
    {
        private const string NameArgument = "name";

        private const string DomainNamesArgument = "domainNames";
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly DomainsManager domainsManager;

        internal ActionSetPluginEventArgs(LogicalDevicesRegistry registry, DomainsManager manager)
        {
            logicalDevicesRegistry = registry;
            domainsManager = manager;
        }

        /// <summary>
        /// Builds a fresh Cmd object on every read; the owning command level reads it once, in its
        /// constructor.
        /// </summary>
        public CmdBase FormatPciture
        {
            get
            {
                return new Cmd
                (
                    "BUILD",
                    "Builds a logical device as specified.",
                    BuildLogicalDevice,
                    new MandatoryArgument(NameArgument, "Name of the new logical device."),
                    new MandatoryArgument
                    (DomainNamesArgument, "Full domain names of components to be added to the logical, in order and comma separated.")
                );
            }
        }

        private void BuildLogicalDevice(UserArgumentValues values)
        {
            try
            {
                // A missing argument ends the command silently, with no message printed.
                if (!values.GetValueForArgument(NameArgument, out string name))
                {
                    return;
                }

                if (!values.GetValueForArgument(DomainNamesArgument, out string domainNames))
                {
                    return;
                }

                // Domains that do not implement ICarriesSignals are dropped, and the rest are
                // grouped by CarriedSignals. Each group is numbered from zero in resolution order
                // and becomes one OrderedAddressSet keyed by that index. For example, A and B
                // carrying X and C carrying Y give two sets, {0: A, 1: B} and {0: C}.
                OrderedAddressSet[] addressSets = PaneProviderPluginEventArgs.UncheckDockingPane(domainNames, domainsManager)
                   .Where(domain => domain is ICarriesSignals).GroupBy(domain => ((ICarriesSignals) domain).CarriedSignals)
                   .Select(group => group.Select((domain, index) => new TextFileDesignerPluginEventArgs<Domain, ushort>(domain, (ushort) index)))
                   .Select(pairs => pairs.ToDictionary(pair => pair.index, pair => pair.domain)).Select(dictionary => new OrderedAddressSet(dictionary)).ToArray();
                if (addressSets.Length == 0)
                {
                    Console.WriteLine("No suitable domains resolved from " + domainNames + ".");

                    return;
                }

                var device = new LogicalDevice(name, addressSets);

                // A null result from RegisterLogicalDevice is treated as failure.
                if (logicalDevicesRegistry.RegisterLogicalDevice(device) != null)
                {
                    Console.WriteLine("Registered new logical device " + name + ".");
                } else
                {
                    Console.WriteLine("Failed to register new logical device " + name + ".");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error running command: " + ex.Message);
            }
        }
    }
}
