/*
 * Registers a console command that builds a logical device from a name and a comma-separated list
 * of domain names. BuildCmd wires the BUILD verb to BuildLogical, which resolves the names through
 * the domains manager, groups the signal-carrying domains into ordered address sets and hands a
 * new LogicalDevice to the registry. Outcomes and errors are written to the console rather than
 * thrown.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class BuildLogicalCommand
    {
        private const string NameArg        = "name";
        private const string DomainNamesArg = "domainNames";

        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly DomainsManager         domainsManager;

        internal BuildLogicalCommand(LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.domainsManager         = domainsManager;
        }

        /// <summary>
        /// Each read builds a fresh Cmd object, and both arguments are mandatory.
        /// </summary>
        public CmdBase BuildCmd =>
            new Cmd("BUILD",
                    "Builds a logical device as specified.",
                    BuildLogical,
                    new MandatoryArgument(NameArg, "Name of the new logical device."),
                    new MandatoryArgument(DomainNamesArg, "Full domain names of components to be added to the logical, in order and comma separated."));


        private void BuildLogical(UserArgumentValues args)
        {
            try
            {
                // A missing argument returns silently, with no message printed.
                if(!args.GetValueForArgument(NameArg, out string name))
                    return;

                if(!args.GetValueForArgument(DomainNamesArg, out string domainNames))
                    return;

                // Domains that do not carry signals are dropped. The rest are grouped by
                // CarriedSignals, with groups in order of first appearance, and each domain is
                // indexed from 0 within its group. For example, A(X), B(Y), C(X) yields two sets:
                // {0:A, 1:C} and {0:B}.
                OrderedAddressSet[] orderedAddressSets =
                    VectorSymbolSite.TogglePlugin(domainNames,
                                                  domainsManager)
                       .Where(d => d is ICarriesSignals)
                       .GroupBy(d => ((ICarriesSignals)d).CarriedSignals)
                       .Select(g => g.Select((d, i) => new TemplateDesignerSymbolSite<Domain, ushort>(d, (ushort)i)))
                       .Select(s => s.ToDictionary(p => p.index, p => p.domain))
                       .Select(d => new OrderedAddressSet(d))
                       .ToArray();

                // This is empty when no name resolved or when none of the resolved domains carries
                // signals.
                if(orderedAddressSets.Length == 0)
                {
                    Console.WriteLine($"No suitable domains resolved from {domainNames}.");

                    return;
                }

                var newLogical = new LogicalDevice(name, orderedAddressSets, default(HostID));

                // A null result from the registry counts as failure.
                if(logicalDevicesRegistry.RegisterLogicalDevice(newLogical) != null)
                    Console.WriteLine($"Registered new logical device {name}.");
                else
                    Console.WriteLine($"Failed to register new logical device {name}.");
            }
            catch(Exception ex)
            {
                Console.WriteLine($"Error running command: {ex.Message}");
            }
        }
    }
}
