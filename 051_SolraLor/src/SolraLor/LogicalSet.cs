using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Diagnostics.Logicals;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Exported as a LogicalsCommand, not a plain Command, so it registers wherever that contract
    /// is imported.
    /// </summary>
    [Export(typeof(LogicalsCommand))]
    sealed class BuildLogicalCommand : LogicalsCommand
    {
        private const string NameArg = "name";
        private const string DomainNamesArg = "domainNames";

        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly DomainsManager domainsManager;

        [ImportingConstructor]
        private BuildLogicalCommand(
            [Import] LogicalDevicesRegistry logicalDevicesRegistry,
            [Import] DomainsManager domainsManager)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.domainsManager = domainsManager;
        }

        public override CmdBase Cmd
        {
            get
            {
                const String NAME = "BUILD";
                const string DESCR = "Builds a logical device as specified.";

                CmdArgsDelegate responder = this.Execute;

                Argument[] args = {
                    new MandatoryArgument(
                        BuildLogicalCommand.NameArg,
                        "Name of the new logical device."),

                    new MandatoryArgument(
                        BuildLogicalCommand.DomainNamesArg,
                        "Full domain names of components to be added to the logical, in order and comma separated."),
                };

                return new Cmd(NAME, DESCR, responder, args);
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                string name;
                if (!args.GetValueForArgument(NameArg, out name))
                {
                    return;
                }

                string domainNames;
                if (!args.GetValueForArgument(DomainNamesArg, out domainNames))
                {
                    return;
                }

                // Domains that do not carry signals are dropped. The rest are grouped by signal
                // type, and each group becomes one OrderedAddressSet.
                var domains =
                    from domain in domainNames.ToDomains(this.domainsManager)
                    where domain is ICarriesSignals
                    group domain by ((ICarriesSignals)domain).CarriedSignals;

                // Component indices restart at zero within each signal group and follow input
                // order. For "a,b,c" where a and c share a signal type, they get indices 0 and 1,
                // and b gets 0 in its own group. The ushort cast wraps beyond 65535 components.
                var domainsWithAddressesAndComponentIndices =
                    from domainGroup in domains
                    select
                        domainGroup.Select(
                            (domain, index) => new { domain, index = (ushort)index });

                var addressesWithComponentIndices =
                    from domainWithAddressAndComponentIndexGroup
                    in domainsWithAddressesAndComponentIndices
                    select
                        domainWithAddressAndComponentIndexGroup
                        .ToDictionary(
                            domainWithAddressAndComponentIndex => domainWithAddressAndComponentIndex.index,
                            domainWithAddressAndComponentIndex => domainWithAddressAndComponentIndex.domain);

                var addressSets =
                    from domainWithAddressAndComponentIndexGroup
                    in addressesWithComponentIndices
                    select new OrderedAddressSet(domainWithAddressAndComponentIndexGroup);

                OrderedAddressSet[] addressSetIndices =
                    addressSets.ToArray();

                // An empty array means no listed domain carried signals, so no device is built.
                if (addressSetIndices.Length == 0)
                {
                    Console.WriteLine("No suitable domains resolved from {0}.", domainNames);
                    return;
                }

                var newLogical = new LogicalDevice(name, addressSetIndices, default(HostID));

                // A null result from RegisterLogicalDevice is reported as a failed registration.
                if (this.logicalDevicesRegistry.RegisterLogicalDevice(newLogical) != null)
                {
                    Console.WriteLine("Registered new logical device {0}.", name);
                }
                else
                {
                    Console.WriteLine("Failed to register new logical device {0}.", name);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error running command: {0}", e.Message);
            }
        }
    }

    [Export(typeof(LogicalsCommand))]
    sealed class DestroyLogicalCommand : LogicalsCommand
    {
        private const string NameArg = "name";

        private readonly LogicalDevicesRegistry logicalDevicesRegistry;

        [ImportingConstructor]
        private DestroyLogicalCommand(
            [Import] LogicalDevicesRegistry logicalDevicesRegistry)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
        }

        public override CmdBase Cmd
        {
            get
            {
                const String NAME = "DESTROY";

                const string DESCR = "Destroys a logical device identified by name";

                CmdArgsDelegate responder = this.Execute;

                Argument[] args = {
                    new MandatoryArgument(
                        DestroyLogicalCommand.NameArg,
                        "Name of the logical device to be destroyed.")
                };

                return new Cmd(NAME, DESCR, responder, args);
            }
        }

        /// <summary>
        /// This command has no catch, unlike BuildLogicalCommand, so registry exceptions propagate
        /// to the caller.
        /// </summary>
        private void Execute(UserArgumentValues args)
        {
            string name;
            if (!args.GetValueForArgument(NameArg, out name))
            {
                return;
            }

            // Matches by exact, case-sensitive name. When several devices share a name, only the
            // first one found is destroyed.
            var logical = this.logicalDevicesRegistry.AllLogicalDeviceDomains.FirstOrDefault(
                logicalAddress => logicalAddress.Name == name);

            if (logical == null)
            {
                Console.WriteLine("Failed to find logical device with name {0}.", name);
                return;
            }
            else if (this.logicalDevicesRegistry.DeregisterLogicalDevice(logical.Address))
            {
                Console.WriteLine("Destroyed logical device {0}.", name);
                return;
            }

            Console.WriteLine("Failed to destroy known logical device {0}.", name);
        }
    }
}
