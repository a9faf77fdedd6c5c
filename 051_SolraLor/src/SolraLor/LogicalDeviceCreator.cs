/*
 * Exposes three logical-device console commands, each exported through MEF as a LogicalsCommand
 * and built by an importing constructor that receives the shared registries. BUILD resolves a
 * comma-separated domain list, splits the resolved domains into ordered address sets by the
 * signals they carry, and registers one new device. DESTROY looks a device up by name and
 * deregisters it by address, and LIST prints registered devices, optionally narrowed by tags. Each
 * command reports its outcome on the console and returns nothing.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Logicals;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Exported so the command interpreter can collect it with the other LogicalsCommand parts; the
    /// constructor has no access modifier and is therefore private, so only the container's
    /// importing-constructor path creates it.
    /// </summary>
    [Export(typeof(LogicalsCommand))]
    sealed class BuildLogicalDeviceCommand : LogicalsCommand
    {
        const string NameArgument = "name";
        const string DomainNamesArgument = "domainNames";

        readonly LogicalDevicesRegistry m_logicalManager;
        readonly DomainsManager m_domainsManager;

        [ImportingConstructor]
        BuildLogicalDeviceCommand(LogicalDevicesRegistry logicalManager, DomainsManager domainsManager)
        {
            m_logicalManager = logicalManager;
            m_domainsManager = domainsManager;
        }

        public override CmdBase Cmd
        {
            get
            {
                // A new Cmd is built on every read of the property, with Execute bound as the
                // handler and both arguments mandatory.
                return new Cmd("BUILD", "Builds a logical device as specified.", Execute,
                               new MandatoryArgument(NameArgument, "Name of the new logical device."),
                               new MandatoryArgument(DomainNamesArgument, "Full domain names of components to be added to the logical, in order and comma separated."));
            }
        }

        void Execute(UserArgumentValues args)
        {
            try
            {
                string deviceName;
                // If either argument cannot be read, the command returns silently with nothing
                // printed.
                if (!args.GetValueForArgument(NameArgument, out deviceName))
                {
                    return;
                }

                string domainName;
                if (!args.GetValueForArgument(DomainNamesArgument, out domainName))
                {
                    return;
                }

                // The default IoStyle value is passed to ProcessPlugin unchanged.
                RoutingAssignerArgs.IoStyle routingStyle = default(RoutingAssignerArgs.IoStyle);

                // Domains that do not implement ICarriesSignals are dropped, and the rest are
                // grouped by CarriedSignals. Within each group the domains are keyed 0, 1, 2 in
                // resolution order. For example, A and C carrying X and B carrying Y give two
                // sets, {0:A, 1:C} then {0:B}, with the sets ordered by first appearance of each
                // signal. A group of more than 65536 domains would wrap the ushort key and make
                // ToDictionary throw into the catch below.
                OrderedAddressSet[] sets = domainName.ProcessPlugin(m_domainsManager, routingStyle)
                                                     .Where(domain => domain is ICarriesSignals)
                                                     .GroupBy(domain => ((ICarriesSignals) domain).CarriedSignals)
                                                     .Select(group => group.Select((domain, index) => new { index = (ushort) index, domain = domain })
                                                                           .ToDictionary(t => t.index, t => t.domain))
                                                     .Select(dict => new OrderedAddressSet(dict))
                                                     .ToArray();

                // Covers both an empty resolution and one in which no domain carries signals.
                if (sets.Length == 0)
                {
                    Console.WriteLine("No suitable domains resolved from {0}.", domainName);
                    return;
                }

                var device = new LogicalDevice(deviceName, sets, default(HostID));

                // A null return from RegisterLogicalDevice is treated as rejection, and any other
                // value as success.
                if (m_logicalManager.RegisterLogicalDevice(device) != null)
                {
                    Console.WriteLine("Registered new logical device {0}.", deviceName);
                }
                else
                {
                    Console.WriteLine("Failed to register new logical device {0}.", deviceName);
                }
            }
            catch (Exception e)
            {
                // Any exception from resolution, grouping or registration ends up here, and only
                // its message is printed.
                Console.WriteLine("Error running command: {0}", e.Message);
            }
        }
    }

    [Export(typeof(LogicalsCommand))]
    sealed class DestroyLogicalDeviceCommand : LogicalsCommand
    {
        const string NameArgument = "name";
        readonly LogicalDevicesRegistry m_logicalManager;

        [ImportingConstructor]
        DestroyLogicalDeviceCommand(LogicalDevicesRegistry logicalManager)
        {
            m_logicalManager = logicalManager;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("DESTROY", "Destroys a logical device identified by name", Execute,
                               new MandatoryArgument(NameArgument, "Name of the logical device to be destroyed."));
            }
        }

        void Execute(UserArgumentValues args)
        {
            string name;
            if (!args.GetValueForArgument(NameArgument, out name))
            {
                return;
            }

            // Name matching uses string equality, so it is exact and case-sensitive, and if
            // several devices share a name only the first one listed is deregistered.
            var found = m_logicalManager.AllLogicalDeviceDomains.FirstOrDefault(slot => slot.Name == name);
            if (found == null)
            {
                Console.WriteLine("Failed to find logical device with name {0}.", name);
                return;
            }

            // Removal goes by the slot's address rather than its name, so the lookup above must
            // succeed first.
            if (m_logicalManager.DeregisterLogicalDevice(found.Address))
            {
                Console.WriteLine("Destroyed logical device {0}.", name);
            }
            else
            {
                Console.WriteLine("Failed to destroy known logical device {0}.", name);
            }
        }
    }

    [Export(typeof(LogicalsCommand))]
    sealed class ListLogicalDevicesCommand : LogicalsCommand
    {
        const string TagsArgument = "topLevelTags";

        readonly LogicalDevicesRegistry m_logicalManager;
        readonly GlobalTagsRegistry m_tagsRegistry;

        [ImportingConstructor]
        ListLogicalDevicesCommand(LogicalDevicesRegistry logicalManager, GlobalTagsRegistry tagsRegistry)
        {
            m_logicalManager = logicalManager;
            m_tagsRegistry = tagsRegistry;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("LIST", "Lists logical devices.", Execute,
                               new OptionalArgument(TagsArgument, "Any metadata tags by which to filter results (comma separated)."));
            }
        }

        void Execute(UserArgumentValues args)
        {
            // Copied to an array so it can be filtered and its length checked without enumerating
            // the registry again.
            var results = m_logicalManager.AllLogicalDeviceDomains.ToArray();

            string tags;
            if (args.GetValueForArgument(TagsArgument, out tags))
            {
                // Each comma-separated tag is trimmed and looked up in the global registry, and
                // names that GetTag does not resolve are dropped. For "a, b" with only b
                // registered, the filter uses b's registered name alone.
                string[] tagNames = tags.Split(',').Select(tag => tag.Trim()).Select(m_tagsRegistry.GetTag).WhereNotNull().Select(tag => tag.Name).ToArray();
                results = results.Where(slot => slot.HasTags(tagNames)).ToArray();
            }

            if (results.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
                return;
            }

            foreach (Slot slot in results)
            {
                // Each slot is printed through its ToString.
                Console.WriteLine(slot);
            }
        }

    }
}
