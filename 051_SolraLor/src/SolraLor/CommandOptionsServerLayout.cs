/*
 * Defines the console commands DOMAIN, GROUP, BUILD and DESTROY as MEF exports, plus a shared
 * registrar that hands each imported Command's Cmd definition to a command level. Each command
 * builds its argument list in a Cmd property and routes parsed values to a private Execute method.
 * That method picks one action from which arguments are present and writes results to the console.
 * The domain-related commands query the injected NetManager or DomainsManager. BUILD and DESTROY
 * change the LogicalDevicesRegistry, and BUILD turns a comma-separated name list into domains with
 * the string extension defined first.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.NetworkTypes;
using Utils;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Diagnostics.Logicals;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.CmdInterp;

namespace SolraLor
{
    /// <summary>
    /// String helpers that turn user-typed domain lists into Domain objects through a
    /// DomainsManager.
    /// </summary>
    static class DomainStringExtensions
    {
        /// <summary>
        /// Splits on commas, trims each part, resolves each name to an address with the given
        /// ioStyle and looks up the domain at that address, then passes the sequence through
        /// LoadPage. Results stay in the order the names were given, so "a, b" yields the domain
        /// for "a" first. Entries whose lookup finds nothing are not filtered out here.
        /// </summary>
        public static IEnumerable<Domain> ResolveDomains(this string domainNames, DomainsManager domainsManager, RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle))
        {
            return domainNames.Split(new[] { ',' })
                            .Select(name => name.Trim())
                            .Select(name => new DomainName(name.Trim()))
                            .Select(domainName => domainsManager.Resolve(domainName, ioStyle))
                            .Select(address => domainsManager.GetDomain(address))
                            .LoadPage();
        }
    }

    /// <summary>
    /// Provides access to SolraLor domains.
    /// </summary>
    [Export(typeof(Command))]
    sealed class DomainCommand : Command
    {
        /// <summary>
        /// Argument names used both to declare the arguments in Cmd and to read them back in
        /// Execute, so the two must stay equal.
        /// </summary>
        const string DomainArg = "domain";

        const string NameArg = "name";

        public const string StatusArg = "status";

        public const string RecursionArg = "recursion";

        public const string VerboseArg = "verbose";

        public const string AliasesArg = "aliases";

        /// <summary>
        /// Supplies the domain lookups, the alias search and the top-level list for every action of
        /// this command; set once by MEF.
        /// </summary>
        readonly NetManager netManager;

        /// <summary>
        /// Private importing constructor: only MEF composition creates this command, injecting the
        /// NetManager.
        /// </summary>
        [ImportingConstructor]
        private DomainCommand(NetManager netManager)
        {
            this.netManager = netManager;
        }

        /// <summary>
        /// Provides command support
        /// </summary>
        public override PRIRORA.CmdInterp.CmdBase Cmd
        {
            get
            {
                // A new Cmd is built on every read; Execute is bound as the handler, and switches
                // are given both a one-letter and a long name.
                return new Cmd("DOMAIN",
                                "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                                Execute,
                                new OptionalArgument(DomainArg, "Domain to show info about ('{0}' for local host) {1}.", PRIRORA.SolraLor.Domains.Host.TestAssistant, DomainFormatHelpString),
                                new SwitchValueArgument('n', NameArg, "Name to set the domain to."),
                                new SwitchValueArgument('s', StatusArg, "Status to set the domain to ('online' or 'offline')."),
                                new SwitchValueArgument('r', RecursionArg, "Display sub-domains to a given number of recursions (positive number)."),
                                new SwitchArgument('v', VerboseArg, "Display all information instead of a summary; only observed when used with 'recursive' switch."),
                                new SwitchArgument('a', AliasesArg, "Display any aliases of the specified domain(s), or omit all other arguments to see a list of all aliases."));
            }
        }

        /// <summary>
        /// Picks exactly one action. With a domain argument it sets the name if one is given, else
        /// the status if one is given, else shows info. Without a domain it lists all aliases or
        /// the top-level domains, and the name, status and recursion switches are ignored.
        /// </summary>
        private void Execute(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            try
            {
                string domainText;
                if (args.GetValueForArgument(DomainArg, out domainText))
                {
                    // FindDomain has already printed the reason when it returns null, so the
                    // command just stops.
                    Domain domain = FindDomain(domainText);
                    if (domain == null) return;

                    string newName;
                    // A name takes precedence: when both name and status are given, only the name
                    // is set.
                    if (args.GetValueForArgument(NameArg, out newName))
                    {
                        SetName(domain, newName);
                        return;
                    }

                    NetworkStatus status;
                    // The status text is parsed as a NetworkStatus enum member; text that is not a
                    // member is not treated as a status request and falls through to showing info.
                    if (args.GetEnumValueForArgument<NetworkStatus>(StatusArg, out status))
                    {
                        SetStatus(domain, status);
                        return;
                    }

                    ShowDomainInfo(domain, args);
                }
                else
                {
                    if (args.ArgumentIsPresent(AliasesArg))
                        ShowAllAliases();
                    else
                        ShowTopLevelDomains();
                }
            }
            catch (Exception ex)
            {
                // Every failure below, including a bad recursion number or a missing group index,
                // ends here as one console line rather than escaping the command.
                Console.WriteLine("Encountered error: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Lists every domain in SearchSolution whose Aliasing address is set, printing each as
        /// "address -&gt; aliased address" after a count.
        /// </summary>
        private void ShowAllAliases()
        {
            Domain[] aliasingDomains = netManager.GenerateDockingPane.SearchSolution.Where(IsAliasing).ToArray();
            Console.WriteLine("All domain aliases ({0} in total):", aliasingDomains.Length);
            foreach (var result in aliasingDomains.Select(i => new { original = FormatAddress(i.Address), alias = FormatAddress(i.Aliasing) }))
            {
                Console.WriteLine("{0} -> {1}", result.original, result.alias);
            }
        }

        /// <summary>
        /// Prints each entry of DeployProcess in verbose form, preceded by a blank line.
        /// </summary>
        private void ShowTopLevelDomains()
        {
            Console.WriteLine();

            Console.WriteLine("Top level domains:");
            foreach (Host topLevelDomain in netManager.GenerateDockingPane.DeployProcess)
            {
                Console.WriteLine(topLevelDomain.ToDecoratedString(netManager, DecoratedStringFlags.Verbose));
            }
        }

        /// <summary>
        /// From a string (or IP address or dot representation of IP address),
        /// find a domain which might have multiple aliases.
        /// </summary>
        private Domain FindDomain(string domainText)
        {
            Address domainAddress;

            // Resolution failures are already reported by TryResolveAddress, so a null return here
            // needs no further message.
            if (!TryResolveAddress(domainText, out domainAddress))
                return null;

            // A resolvable address may still have no domain behind it; that case gets its own
            // message quoting the address.
            Domain domain = netManager.Domains.GetDomain(domainAddress);
            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", domainAddress);
                return null;
            }
            return domain;
        }

        /// <summary>
        /// Resolves a domain name or address string to an address.
        /// </summary>
        private bool TryResolveAddress(string domainText, out Address address)
        {
            if (domainText.Length > 0 && char.IsDigit(domainText[0]))
            {
                if (!Address.TryParse(domainText, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", domainText);
                    return false;
                }
            }
            else
            {
                address = netManager.Domains.Resolve(new DomainName(domainText), default(RoutingAssignerArgs.IoStyle));
                // A fully masked address is the sign that name resolution found nothing.
                if (address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", domainText);
                    return false;
                }
            }
            return true;
        }

        private static void SetName(Domain domain, string name)
        {
            // The name is read back from the property, so a setter that refuses or alters it shows
            // up as the failure message.
            domain.Name = name;
            string nameValue = domain.Name;
            Console.WriteLine(nameValue == name ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, nameValue);
        }

        private static void SetStatus(Domain domain, NetworkStatus status)
        {
            // The status is read back from the property, as the name is.
            domain.NetStatus = status;
            NetworkStatus networkStatusValue = domain.NetStatus;
            Console.WriteLine(networkStatusValue == status ? "Set domain '{0}' status to {1}" : "Failed to set domain '{0}' status to {1}", domain, status);
        }

        private void ShowDomainInfo(Domain domain, PRIRORA.CmdInterp.UserArgumentValues args)
        {
            Console.WriteLine();

            // Without a recursion count only the one domain is shown, in verbose form; the verbose
            // and aliases switches then have no effect.
            string levelValue;
            if (!args.GetValueForArgument(RecursionArg, out levelValue))
            {
                Console.WriteLine(domain.ToDecoratedString(netManager, DecoratedStringFlags.Verbose));
            }
            else
            {
                // With recursion, summaries are the default and the verbose switch upgrades every
                // listed record.
                DecoratedStringFlags displayFlags = args.ArgumentIsPresent(VerboseArg) ? DecoratedStringFlags.Verbose : default(DecoratedStringFlags);
                bool showAliases = args.ArgumentIsPresent(AliasesArg);
                // The depth must parse as an unsigned integer, so "2" works while "-1" or "two"
                // throws and is reported by Execute's handler; the parsed value is then cast to
                // int for NestedWithin.
                Domain[] subDomains = netManager.GenerateDockingPane.SearchSolution.NestedWithin(domain.Address, (int)uint.Parse(levelValue)).ToArray();
                Console.WriteLine("Got {0} records:", subDomains.Length);
                foreach (Domain subDomain in subDomains)
                {
                    Console.WriteLine(subDomain.ToDecoratedString(netManager, displayFlags));
                    if (showAliases)
                        ShowAliases(subDomain);
                }
            }
        }

        /// <summary>
        /// Prints at most one alias line for a domain: the domain that aliases it if there is one,
        /// else the domain it aliases.
        /// </summary>
        private void ShowAliases(Domain subject)
        {
            Address aliasedBy = subject.AliasedBy;
            // A default Address stands for "no alias" in both directions here and in IsAliasing.
            if (aliasedBy != default(Address))
            {
                Domain domain = netManager.Domains.GetDomain(aliasedBy);
                // An alias address with no domain behind it is skipped silently.
                if (domain != null)
                    Console.WriteLine(" Aliased by: {0}", domain.ToDecoratedString(netManager, DecoratedStringFlags.SingleLine));
            }
            else
            {
                Address aliasing = subject.Aliasing;
                if (aliasing != default(Address))
                {
                    Domain domain = netManager.Domains.GetDomain(aliasing);
                    if (domain != null)
                        Console.WriteLine(" Aliasing: {0}", domain.ToDecoratedString(netManager, DecoratedStringFlags.SingleLine));
                }
            }
        }

        /// <summary>
        /// Filter used by ShowAllAliases: true when the domain points at another domain as its
        /// alias.
        /// </summary>
        private static bool IsAliasing(Domain domain)
        {
            return domain.Aliasing != default(Address);
        }

        private string FormatAddress(Address address)
        {
            return address.ToDecoratedString(netManager, DecoratedStringFlags.SingleLine);
        }
    }

    /// <summary>
    /// Console command that lists groups, lists or looks up group members, or assigns a host to a
    /// group slot, depending on how many arguments are given.
    /// </summary>
    [Export(typeof(Command))]
    sealed class GroupCommand : Command
    {
        readonly NetManager netManager;

        [ImportingConstructor]
        private GroupCommand([Import] NetManager netManager)
        {
            this.netManager = netManager;
        }

        /// <summary>
        /// Provides command support
        /// </summary>
        public override PRIRORA.CmdInterp.CmdBase Cmd
        {
            get
            {
                return new Cmd("GROUP",
                                "Show groups and assign hosts to groups.",
                                Execute,
                                new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                                new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                                new OptionalArgument("host", "The host to assign {0}", HostFormatHelpString));
            }
        }

        /// <summary>
        /// The arguments act as a ladder: none lists group names, groupName alone lists members,
        /// groupName with groupIndex prints that member, and all three assign the host.
        /// </summary>
        private void Execute(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            try
            {
                string groupNameValue;
                if (args.GetValueForArgument("groupName", out groupNameValue))
                {
                    int groupIndexValue;
                    if (args.GetInt32ValueForArgument("groupIndex", out groupIndexValue))
                    {
                        // The index is narrowed from int to ushort to build the group Index used
                        // both for the lookup and for the assignment.
                        Index groupIndex = new Index((ushort)groupIndexValue);
                        string hostName;
                        if (args.GetValueForArgument("host", out hostName))
                        {
                            // A fully masked result from FindIcon is treated as the host not being
                            // found.
                            Address address = netManager.GenerateDockingPane.FindIcon(hostName, Address.FullyMasked);
                            if (address.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '{0}'", hostName);
                                return;
                            }
                            // AssignToGroup's bool result decides between the success and failure
                            // messages; the group is named by text plus index.
                            if (netManager.Domains.AssignToGroup(address, new GroupingID(groupNameValue, groupIndex)))
                            {
                                Console.WriteLine("Assigned host to group '{0}' index: {1}", groupNameValue, groupIndexValue);
                            }
                            else
                            {
                                Console.WriteLine("Failed to assign host to group");
                            }
                        }
                        else
                        {
                            Dictionary<Index, Domain> groupMembers = netManager.Domains.RebuildNetwork(groupNameValue);
                            // The dictionary indexer throws KeyNotFoundException when no member
                            // has this index, and that message is printed by the catch below.
                            Domain member = groupMembers[groupIndex];
                            Console.WriteLine("{0}.{1}: {2}", groupNameValue, groupIndexValue, member.Name);
                        }
                    }
                    else
                    {
                        // Each member is printed as "index: name" in the order RebuildNetwork's
                        // dictionary enumerates them.
                        foreach (KeyValuePair<Index, Domain> entry in netManager.Domains.RebuildNetwork(groupNameValue))
                        {
                            Console.WriteLine("{0}: {1}", entry.Key, entry.Value.Name);
                        }
                    }
                }
                else
                {
                    // With no group name, TestClient supplies the group names to list, one per
                    // line.
                    foreach (string groupName in netManager.Domains.TestClient)
                    {
                        Console.WriteLine("{0}", groupName);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered error: {0}", ex.Message);
            }
        }
    }

    /// <summary>
    /// Provides support for commands via command line
    /// </summary>
    [Export(typeof(FileListServerLayout))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    class CommandRegistrar : FileListServerLayout
    {
        /// <summary>
        /// MEF builds one shared instance, so registration happens once. BUILD and DESTROY are
        /// exported under the LogicalsCommand contract and so are not among these imported
        /// commands.
        /// </summary>
        [ImportingConstructor]
        private CommandRegistrar([Import(AllowDefault = true)] IProvidesCmdLevel cmdLevelProvider, [ImportMany] IEnumerable<Command> commands)
        {
            // The level provider is an optional import; without one, no command is registered and
            // no error is raised.
            if (cmdLevelProvider == null) return;
            var cmdLevel = cmdLevelProvider.CmdLevel;
            // A provider that exists but yields no level is a composition error and fails
            // construction.
            if (cmdLevel == null) throw new ArgumentException("Level provided is null", "cmdLevelProvider");
            foreach (Command command in commands)
            {
                // Each command's Cmd getter builds a fresh definition at this point.
                cmdLevel.CheckMenuItem(command.Cmd);
            }
        }
    }

    /// <summary>
    /// Creates a logical device from an ordered, comma-separated list of domain names.
    /// </summary>
    [Export(typeof(LogicalsCommand))]
    sealed class BuildLogicalCommand : LogicalsCommand
    {
        private const string NameArg = "name";

        /// <summary>
        /// Must be full domain names, since they go through ResolveDomains with the default
        /// ioStyle.
        /// </summary>
        private const string DomainNamesArg = "domainNames";

        /// <summary>Logical device registry.</summary>
        readonly LogicalDevicesRegistry registry;

        readonly DomainsManager domainsManager;

        [ImportingConstructor]
        private BuildLogicalCommand([Import] LogicalDevicesRegistry registry,
                                               [Import] DomainsManager domainsManager)
        {
            this.registry = registry;
            this.domainsManager = domainsManager;
        }

        /// <summary>
        /// Provides command support
        /// </summary>
        public override PRIRORA.CmdInterp.CmdBase Cmd
        {
            get
            {
                return new Cmd("BUILD",
                                "Builds a logical device as specified.",
                                Execute,
                                new MandatoryArgument(NameArg, "Name of the new logical device."),
                                new MandatoryArgument(DomainNamesArg, "Full domain names of components to be added to the logical, in order and comma separated."));
            }
        }

        private void Execute(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            try
            {
                string deviceName;
                if (!args.GetValueForArgument(NameArg, out deviceName))
                    return;

                string domainNamesValue;
                if (!args.GetValueForArgument(DomainNamesArg, out domainNamesValue))
                    return;

                // Keeps only domains that are ICarriesSignals, which also drops null lookups. It
                // groups them by carried signals and numbers each group's members 0, 1, 2 in input
                // order. Each group becomes one OrderedAddressSet. For "a,b,c" where a and c carry
                // the same signals and b others, this gives two sets: {0:a, 1:c} and {0:b}.
                var addressSets = domainNamesValue
                    .ResolveDomains(domainsManager).Where(t => t is ICarriesSignals)
                    .GroupBy(t => ((ICarriesSignals)t).CarriedSignals)
                    .Select(group => group.Select((domain, index) => new { domain = domain, index = (ushort)index }))
                    .Select(group => group.ToDictionary(t => t.index, t => t.domain))
                    .Select(dictionary => new OrderedAddressSet(dictionary))
                    .ToArray();

                // No set means no listed name resolved to a signal-carrying domain, so no device
                // is created.
                if (addressSets.Length == 0)
                {
                    System.Console.WriteLine("No suitable domains resolved from {0}.", domainNamesValue);
                    return;
                }

                // The device is created with a default HostID.
                LogicalDevice device = new LogicalDevice(deviceName,
                    addressSets, default(HostID));

                // A null result from RegisterLogicalDevice is taken as a refused registration.
                if (registry.RegisterLogicalDevice(device) != null)
                    Console.WriteLine("Registered new logical device {0}.", deviceName);
                else
                    Console.WriteLine("Failed to register new logical device {0}.", deviceName);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error running command: {0}", ex.Message);
            }
        }
    }

    /// <summary>
    /// Removes a logical device, found by name, from the registry.
    /// </summary>
    [Export(typeof(LogicalsCommand))]
    sealed class DestroyLogicalCommand : LogicalsCommand
    {
        const string NameArg = "name";

        /// <summary>
        /// Logical device registry
        /// </summary>
        readonly LogicalDevicesRegistry registry;

        [ImportingConstructor]
        private DestroyLogicalCommand([Import] LogicalDevicesRegistry registry)
        {
            this.registry = registry;
        }

        /// <summary>
        /// Provides command support
        /// </summary>
        public override PRIRORA.CmdInterp.CmdBase Cmd
        {
            get
            {
                return new Cmd("DESTROY",
                                "Destroys a logical device identified by name",
                                Execute,
                                new MandatoryArgument(NameArg, "Name of the logical device to be destroyed."));
            }
        }

        private void Execute(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            string deviceName;
            if (!args.GetValueForArgument(NameArg, out deviceName))
                return;
			
			// Names are matched with exact, case-sensitive string equality, and the first match
			// wins if several devices share a name.
			Slot slot = registry.AllLogicalDeviceDomains.FirstOrDefault(candidate => candidate.Name == deviceName);
			if (slot == null) 
			{
				Console.WriteLine ("Failed to find logical device with name {0}.", deviceName);
			} 
			else if (registry.DeregisterLogicalDevice (slot.Address))
				Console.WriteLine ("Destroyed logical device {0}.", deviceName);
			else
				Console.WriteLine ("Failed to destroy known logical device {0}.", deviceName);
        }
    }
}
