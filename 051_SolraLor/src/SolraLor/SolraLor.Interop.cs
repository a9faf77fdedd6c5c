/*
 * Defines console commands for group assignment, global tags and permissions, plus a helper that
 * turns comma-separated domain names into domain objects. Each command class takes its managers or
 * registry in its constructor and keeps them in readonly fields. Its Command property builds a Cmd
 * that binds a name, a help text, argument definitions and a private Execute handler.
 * TaggingCommands and PermissionCommands construct their command classes and add each Command to
 * their own CmdLevel, so a caller only needs to attach that level to expose the whole group.
 * Failures are reported as console lines rather than returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;


namespace SolraLor
{
    /// <summary>
    /// Extension used by TagDomainsCommand to turn a user-typed domain list into resolved Domain
    /// objects.
    /// </summary>
    internal static class DomainListExtensions
    {
        /// <summary>
        /// ioStyle defaults to NONE and is passed through to Resolve for every name in the list.
        /// </summary>
        public static IEnumerable<PRIRORA.SolraLor.Domains.Domain> ToDomains(this string domainNames,
                                                                      PRIRORA.SolraLor.Domains.DomainsManager domainsManager,
                                                                      PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.NONE)
        {
            // Each comma-separated piece is trimmed, wrapped in a DomainName, resolved to an
            // address and looked up with GetDomain. WhereNotNull drops every null lookup, so
            // unknown names are skipped without an error and the result can be empty. For example,
            // "a, b ,c" yields the names "a", "b" and "c", and only those that GetDomain finds
            // appear in the output.
            return domainNames.Split(',')
                                     .Select(name => name.Trim())
                                     .Select(name => new PRIRORA.SolraLor.DomainName(name.Trim()))
                                     .Select(domainName => domainsManager.Resolve(domainName, ioStyle))
                                     .Select(domainsManager.GetDomain)
                                     .WhereNotNull();
        }
    }

    /// <summary>
    /// Runs GROUP in one of four modes, picked by which optional arguments are present: list all
    /// group names, list one group's members, show one member, or assign a host.
    /// </summary>
    internal sealed class GroupCommand
    {
        /// <summary>
        /// Supplies both the host table used to resolve host names and the Domains manager that
        /// holds the groups.
        /// </summary>
        private readonly PRIRORA.SolraLor.NetManager netManager;
        internal GroupCommand(PRIRORA.SolraLor.NetManager netManager)
        {
            this.netManager = netManager;
        }

        public CmdBase Command
        {
            get
            {
                // All three arguments are optional. Execute decides the mode from which of them
                // were supplied, so each argument only counts when the ones before it are also
                // given.
                return new Cmd("GROUP",
                                "Show groups and assign hosts to groups.",
                                Execute,
                                new OptionalArgument("groupName",
                                                      "Assign the host to the group of this name (literal string)"),
                                new OptionalArgument("groupIndex",
                                                      "Give the host this index within the group (int value >= 0)"),
                                new OptionalArgument("host",
                                                      "The host to assign {0}",
                                                      "(numerical Host ID OR a name string)"));
            }
        }

        /// <summary>
        /// Every path writes its outcome to the console, and any exception from the lookups below
        /// is caught and printed as a single line.
        /// </summary>
        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                // With no groupName, the else branch lists every group name instead.
                string groupName;
                if (arguments.GetValueForArgument("groupName", out groupName))
                {
                    int groupIndex;
                    // groupIndex is parsed as an Int32. When it is missing, every entry of the
                    // named group is listed instead.
                    if (arguments.GetInt32ValueForArgument("groupIndex", out groupIndex))
                    {
                        // The int is narrowed to ushort before it becomes a group Index. The same
                        // Index serves both the assignment and the single-entry lookup.
                        PRIRORA.SolraLor.Groups.Index uid = new PRIRORA.SolraLor.Groups.Index((ushort)groupIndex);
                        string hostName;
                        if (arguments.GetValueForArgument("host", out hostName))
                        {
                            // FullyMasked is passed as the second argument, and a fully masked
                            // result is treated below as "could not resolve".
                            PRIRORA.SolraLor.Address address = netManager.Table.Resolve(hostName, PRIRORA.SolraLor.Address.FullyMasked);
                            // When the host cannot be resolved, the command stops here and no
                            // assignment is attempted.
                            if (address.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '" + hostName + "'");
                                return;
                            }
                            // The group and the index are combined into one GroupingID.
                            // AssignToGroup reports success as a bool, which picks the message
                            // below.
                            if (netManager.Domains.AssignToGroup(address, new PRIRORA.SolraLor.Groups.GroupingID(groupName, uid)))
                            {
                                Console.WriteLine(string.Format("Assigned host to group '{0}' index: {1}", groupName, groupIndex));
                            }
                            else
                            {
                                Console.WriteLine("Failed to assign host to group");
                            }
                        }
                        else
                        {
                            // Without a host, this branch reads the domain stored at that index.
                            // If the group or the index is absent, whatever the indexer throws
                            // reaches the outer catch.
                            PRIRORA.SolraLor.Domains.Domain domain = netManager.Domains.GetGroup(groupName)[uid];
                            Console.WriteLine(string.Format("{0}.{1}: {2}", groupName, groupIndex, domain.Name));
                        }
                    }
                    else
                    {
                        // Prints one "index: domain name" line for each entry the named group
                        // yields.
                        foreach (KeyValuePair<PRIRORA.SolraLor.Groups.Index, PRIRORA.SolraLor.Domains.Domain> entry in netManager.Domains.GetGroup(groupName))
                        {
                            Console.WriteLine(string.Format("{0}: {1}", entry.Key, entry.Value.Name));
                        }
                    }
                }
                else
                {
                    // With no arguments at all, the command just prints every known group name.
                    foreach (string name in netManager.Domains.GroupNames)
                    {
                        // A null group name is printed as an empty line instead of failing.
                        Console.WriteLine(name ?? "");
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown. The command returns normally, so the
                // interpreter keeps running.
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Handles CREATE, which validates a tag name and registers it in the global registry, with an
    /// optional top-level flag.
    /// </summary>
    internal sealed class CreateTagCommand
    {
        /// <summary>
        /// Argument names are kept in constants so the Cmd definition and Execute read the same
        /// keys.
        /// </summary>
        private const string NameArgument = "name";
        private const string TopLevelArgument = "topLevel";
        private readonly GlobalTagsRegistry registry;
        internal CreateTagCommand(GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("CREATE",
                                "Creates a global tag.",
                                Execute,
                                new MandatoryArgument(NameArgument, "Name of the tag."),
                                new SwitchArgument('t',
                                                    TopLevelArgument,
                                                    "Include to indicate that the tag should be top-level."));
            }
        }

        private void Execute(UserArgumentValues arguments)
        {
            string tagName;
            // When no name value is available, the command returns without printing anything.
            if (!arguments.GetValueForArgument(NameArgument, out tagName))
            {
                return;
            }
            // Only letters, digits and whitespace are accepted. An empty name passes this check
            // because All is true on an empty sequence.
            if (!tagName.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                Console.WriteLine(tagName + " is not a valid tag name.");
                return;
            }
            // The -t switch carries no value; only whether it is present matters.
            bool isTopLevel = arguments.ArgumentIsPresent(TopLevelArgument);
            // RegisterTag signals failure by returning null, which is checked next.
            GlobalTag globalTag = registry.RegisterTag(tagName, isTopLevel);
            if (globalTag == null)
            {
                Console.WriteLine("Failed to create new tag " + tagName + ".");
                return;
            }
            // The new tag is printed through its own string form.
            Console.WriteLine(string.Format("Created {0}.", globalTag));
        }
    }

    /// <summary>
    /// Handles LIST, which prints every global tag as a table.
    /// </summary>
    internal sealed class ListTagsCommand
    {
        private readonly GlobalTagsRegistry registry;
        internal ListTagsCommand(GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        /// <summary>
        /// The column layout is static and shared by all instances: name, uid, and the top-level
        /// flag shown through ToCheckMarkString.
        /// </summary>
        private static readonly Tabulator<GlobalTag> TagTable = new Tabulator<GlobalTag>(new ColumnDefinition<GlobalTag>("name",
                                                                                                                       tag => tag.Name),
                                                                                        new ColumnDefinition<GlobalTag>("uid",
                                                                                                                         tag => tag.Uid),
                                                                                        new ColumnDefinition<GlobalTag>("top-level",
                                                                                                                         tag => tag.IsTopLevel.ToCheckMarkString()));

        public CmdBase Command
        {
            get
            {
                // This Cmd is given a handler with no parameters, since LIST takes no arguments.
                return new Cmd("LIST", "Lists global tags.", Execute);
            }
        }

        /// <summary>
        /// Reads the registry's AllTags array once, and uses that one array for both the count and
        /// the table.
        /// </summary>
        private void Execute()
        {
            GlobalTag[] allTags = registry.AllTags;
            // An empty registry prints a single message and no table.
            if (allTags.Length == 0)
            {
                Console.WriteLine("No global tags.");
                return;
            }
            Console.WriteLine(string.Format("Number of global tags: {0}", allTags.Length));
            Console.WriteLine(TagTable.Tabulate(allTags));
        }
    }

    /// <summary>
    /// Handles DELETE, which removes a global tag by name.
    /// </summary>
    internal sealed class DeleteTagCommand
    {
        private const string NameArgument = "name";
        private readonly GlobalTagsRegistry registry;
        internal DeleteTagCommand(GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("DELETE",
                                "Deletes a global tag.",
                                Execute,
                                new MandatoryArgument(NameArgument, "Name of the tag."));
            }
        }

        private void Execute(UserArgumentValues arguments)
        {
            string tagName;
            if (!arguments.GetValueForArgument(NameArgument, out tagName))
            {
                return;
            }
            // This check accepts only letters and digits. Unlike CREATE, it does not allow
            // whitespace, so a name containing a space is rejected here before the registry is
            // asked.
            if (!tagName.All(char.IsLetterOrDigit))
            {
                Console.WriteLine(tagName + " is not a valid tag name.");
                return;
            }
            // DeregisterTag returns false when nothing was removed. That ends the command with a
            // failure message.
            if (!registry.DeregisterTag(tagName))
            {
                Console.WriteLine("Failed to remove tag with name " + tagName + ".");
                return;
            }
            Console.WriteLine("Removed " + tagName + ".");
        }
    }

    /// <summary>
    /// Handles TAG, which adds existing global tags to domains or, with -r, removes them.
    /// </summary>
    internal sealed class TagDomainsCommand
    {
        private const string TagNamesArgument = "tagNames";
        private const string DomainNamesArgument = "domainNames";
        private const string RemoveArgument = "remove";
        private readonly GlobalTagsRegistry tagsRegistry;
        private readonly PRIRORA.SolraLor.Domains.DomainsManager domainsManager;
        internal TagDomainsCommand(GlobalTagsRegistry tagsRegistry,
                                     PRIRORA.SolraLor.Domains.DomainsManager domainsManager)
        {
            this.tagsRegistry = tagsRegistry;
            this.domainsManager = domainsManager;
        }

        public CmdBase Command
        {
            get
            {
                // Both the tag list and the domain list are mandatory and comma separated. The -r
                // switch flips the operation from add to remove.
                return new Cmd("TAG",
                                "Tags one or more domains.",
                                Execute,
                                new MandatoryArgument(TagNamesArgument, "Names of existing tags to be added to or removed from domains (comma separated)."),
                                new MandatoryArgument(DomainNamesArgument, "Full domain names of domains to be tagged/untagged."),
                                new SwitchArgument('r',
                                                    RemoveArgument,
                                                    "Indicates that the tags should be removed from the domains rather than be added to them."));
            }
        }

        private void Execute(UserArgumentValues arguments)
        {
            string tagNamesText;
            if (!arguments.GetValueForArgument(TagNamesArgument, out tagNamesText))
            {
                return;
            }
            // Unknown tag names are dropped silently. For example, "red, blue,zz" with only red
            // and blue registered yields two tags. The command fails only when none of the names
            // are known.
            ITag[] tags = tagNamesText.Split(',')
                                      .Select(name => name.Trim())
                                      .Select(tagsRegistry.GetTag)
                                      .WhereNotNull()
                                      .ToArray<ITag>();
            if (tags.Length == 0)
            {
                Console.WriteLine("No known global tags specified in " + tagNamesText + ".");
                return;
            }
            string domainNamesText;
            if (!arguments.GetValueForArgument(DomainNamesArgument, out domainNamesText))
            {
                return;
            }
            // Distinct drops entries that compare equal under Domain's default equality, so a
            // domain listed twice is handled once.
            PRIRORA.SolraLor.Domains.Domain[] domains = domainNamesText.ToDomains(domainsManager).Distinct().ToArray();
            // The tag list is validated before the domain list, so with both lists bad, only the
            // tag message is printed.
            if (domains.Length == 0)
            {
                Console.WriteLine("No valid domains specified in " + domainNamesText + ".");
                return;
            }
            // Removal works on tag names, while adding works on the tag objects themselves, so
            // both forms are prepared.
            string[] tagNames = tags.Select(tag => tag.Name).ToArray();
            bool remove = arguments.ArgumentIsPresent(RemoveArgument);
            // The operation is picked once from the -r switch. It returns a per-domain success
            // flag that feeds the report.
            Func<PRIRORA.SolraLor.Domains.Domain, bool> predicate = remove
                ? new Func<PRIRORA.SolraLor.Domains.Domain, bool>(domain => domain.RemoveTags(tagNames))
                : new Func<PRIRORA.SolraLor.Domains.Domain, bool>(domain => domain.SetOrAddTags(tags));
            // The operation runs here, once per domain, while the dictionary is built. Each result
            // is keyed by the name that Lookup gives for the domain's address, so the report shows
            // resolved names rather than the user's input.
            Dictionary<PRIRORA.SolraLor.DomainName, bool> results = domains.ToDictionary(domain => domainsManager.Lookup(domain.Address), predicate);
            string successText = remove ? "Removed tags from " : "Added tags to ";
            string failureText = remove ? "Failed to remove tags from " : "Failed to add tags to ";
            // Prints one success or failure line per domain. A failure on one domain does not stop
            // the others.
            foreach (KeyValuePair<PRIRORA.SolraLor.DomainName, bool> result in results)
            {
                Console.WriteLine((result.Value ? successText : failureText) + result.Key);
            }
        }
    }

    /// <summary>
    /// Groups the four tagging commands under a "Tagging" command level.
    /// </summary>
    internal class TaggingCommands
    {
        /// <summary>
        /// This field initializer runs before the constructor body, so Cmd already returns a valid
        /// level when the constructor adds commands to it.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel("Tagging", "Interact with metadata tags.");

        internal TaggingCommands(GlobalTagsRegistry tagsRegistry,
                                     PRIRORA.SolraLor.Domains.DomainsManager domainsManager)
        {
            // The tagging commands share the one registry passed in. Only TAG also needs the
            // domains manager.
            CreateTagCommand createTagCommand = new CreateTagCommand(tagsRegistry);
            Cmd.AddCmd(createTagCommand.Command);
            DeleteTagCommand deleteTagCommand = new DeleteTagCommand(tagsRegistry);
            Cmd.AddCmd(deleteTagCommand.Command);
            ListTagsCommand listTagsCommand = new ListTagsCommand(tagsRegistry);
            Cmd.AddCmd(listTagsCommand.Command);
            TagDomainsCommand tagDomainsCommand = new TagDomainsCommand(tagsRegistry,
                                                                                                       domainsManager);
            Cmd.AddCmd(tagDomainsCommand.Command);
        }

        /// <summary>
        /// Returns the level holding CREATE, DELETE, LIST and TAG, for the caller to attach to its
        /// interpreter.
        /// </summary>
        internal CmdLevel Cmd
        {
            get
            {
                return cmdLevel;
            }
        }
    }

    /// <summary>
    /// Handles ADD, which builds a Permission from two resolved domains and the enum arguments,
    /// then registers it.
    /// </summary>
    internal sealed class AddPermissionCommand
    {
        private readonly PRIRORA.SolraLor.Domains.DomainsManager domainsManager;
        private readonly PRIRORA.SolraLor.Permissions.PermissionsManager permissionsManager;

        internal AddPermissionCommand(PRIRORA.SolraLor.Domains.DomainsManager domainsManager,
                                          PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase Command
        {
            get
            {
                // Four mandatory arguments plus an optional control level. The priority and level
                // texts must parse into their enums in Execute.
                return new Cmd("ADD",
                                "Add a permission to the database.",
                                Execute,
                                new MandatoryArgument("appliesTo",
                                                      "Domain to which the permission applies {0}",
                                                      "(numerical Host ID OR a name string)"),
                                new MandatoryArgument("target",
                                                      "Domain targeted by the permission {0}",
                                                      "(dot-separated, numerical address OR domain name)"),
                                new MandatoryArgument("priority",
                                                      "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                                new MandatoryArgument("level",
                                                      "Level of ownership of the client ('guest' or 'owner')"),
                                new OptionalArgument("control",
                                                      "Level of control that client has ('listener' or 'controller'"));
            }
        }

        /// <summary>
        /// Validation is step by step. The first failing step prints its message and nothing is
        /// registered. Exceptions are caught and printed.
        /// </summary>
        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                string appliesToName;
                // The bool result is not checked here. Resolution happens through domainsManager
                // with IoStyle NONE, and a fully masked address means it failed.
                arguments.GetValueForArgument("appliesTo", out appliesToName);
                PRIRORA.SolraLor.Address appliesTo = domainsManager.Resolve(new PRIRORA.SolraLor.DomainName(appliesToName), PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.NONE);
                if (appliesTo.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '" + appliesToName + "'");
                }
                else
                {
                    string targetName;
                    arguments.GetValueForArgument("target", out targetName);
                    // The target goes through the same DomainName resolution as appliesTo.
                    PRIRORA.SolraLor.Address target = domainsManager.Resolve(new PRIRORA.SolraLor.DomainName(targetName), PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.NONE);
                    if (target.IsFullyMasked)
                    {
                        Console.WriteLine("Unable to resolve target '" + targetName + "'");
                    }
                    else
                    {
                        Priority priority;
                        // A priority text that does not parse as Priority stops the command with
                        // "Invalid priority".
                        if (!arguments.GetEnumValueForArgument<Priority>("priority", out priority))
                        {
                            Console.WriteLine("Invalid priority");
                        }
                        else
                        {
                            OwnerLevel ownerLevel;
                            if (!arguments.GetEnumValueForArgument<OwnerLevel>("level", out ownerLevel))
                            {
                                Console.WriteLine("Invalid ownership level");
                            }
                            else
                            {
                                ControlLevel controlLevel;
                                // Control is optional. When it is missing or unparseable, it falls
                                // back to Listener instead of failing.
                                if (!arguments.GetEnumValueForArgument<ControlLevel>("control", out controlLevel))
                                {
                                    controlLevel = ControlLevel.Listener;
                                }
                                // The constructor takes the owner level before the priority, which
                                // differs from the order of the command's arguments.
                                Permission permission = new Permission(appliesTo, target, ownerLevel, priority, controlLevel);
                                // Any result other than Success is printed by its value, so the
                                // reason for the failure is visible.
                                Result result = permissionsManager.Register(permission);
                                if (result == Result.Success)
                                {
                                    Console.WriteLine("Registered permission OK");
                                }
                                else
                                {
                                    Console.WriteLine(string.Format("Failed to register permission: {0}", result));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error adding permission: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Groups ADD, REMove and SHOW under a "Permission" command level, all sharing the same two
    /// managers.
    /// </summary>
    internal class PermissionCommands
    {
        /// <summary>
        /// As in TaggingCommands, this initializer makes Cmd usable inside the constructor below.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

        internal PermissionCommands(PRIRORA.SolraLor.Domains.DomainsManager domainsManager,
                                           PermissionsManager permissionsManager)
        {
            AddPermissionCommand addPermissionCommand = new AddPermissionCommand(domainsManager,
                                                                                                        permissionsManager);
            Cmd.AddCmd(addPermissionCommand.Command);
            RemovePermissionCommand removePermissionCommand = new RemovePermissionCommand(domainsManager,
                                                                          permissionsManager);
            Cmd.AddCmd(removePermissionCommand.Command);
            ShowPermissionsCommand showPermissionsCommand = new ShowPermissionsCommand(domainsManager,
                                                                                               permissionsManager);
            Cmd.AddCmd(showPermissionsCommand.Command);
        }

        /// <summary>
        /// Returns the level holding ADD, REMove and SHOW.
        /// </summary>
        internal CmdLevel Cmd
        {
            get
            {
                return cmdLevel;
            }
        }
    }

    /// <summary>
    /// Handles REMove, which deregisters the permission held by an appliesTo/target pair.
    /// </summary>
    internal sealed class RemovePermissionCommand
    {
        private readonly PRIRORA.SolraLor.Domains.DomainsManager domainsManager;
        private readonly PRIRORA.SolraLor.Permissions.PermissionsManager permissionsManager;
        internal RemovePermissionCommand(PRIRORA.SolraLor.Domains.DomainsManager domainsManager,
                                                PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase Command
        {
            get
            {
                // Only the client and the target are needed, since Deregister identifies a
                // permission by that pair.
                return new Cmd("REMove",
                                "Remove a permission from the database.",
                                Execute,
                                new MandatoryArgument("appliesTo",
                                                      "Client to which the permission applies {0}",
                                                      "(numerical Host ID OR a name string)"),
                                new MandatoryArgument("target",
                                                      "Domain targeted by the permission {0}",
                                                      "(dot-separated, numerical address OR domain name)"));
            }
        }

        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                string appliesToName;
                arguments.GetValueForArgument("appliesTo", out appliesToName);
                // Uses the same DomainName resolution as ADD. A fully masked result ends the
                // command with a message.
                PRIRORA.SolraLor.Address appliesTo = domainsManager.Resolve(new PRIRORA.SolraLor.DomainName(appliesToName), PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.NONE);
                if (appliesTo.IsFullyMasked)
                {
                    Console.WriteLine(string.Format("Unable to resolve client '{0}'", appliesToName));
                }
                else
                {
                    string targetName;
                    arguments.GetValueForArgument("target", out targetName);
                    // The target address goes straight to Deregister, and the Result it returns
                    // decides the message.
                    PRIRORA.SolraLor.Address target = domainsManager.Resolve(new PRIRORA.SolraLor.DomainName(targetName), PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.NONE);
                    Result result = permissionsManager.Deregister(appliesTo, target);
                    if (result == Result.Success)
                        Console.WriteLine("Removed permission OK");
                    else
                        Console.WriteLine(string.Format("Failed to remove permission: {0}", result));


                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error removing permission: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Handles SHOW, which lists permissions, optionally narrowed by client, target, priority and
    /// owner level.
    /// </summary>
    internal sealed class ShowPermissionsCommand
    {
        private readonly PRIRORA.SolraLor.Domains.DomainsManager domainsManager;
        private readonly PermissionsManager permissionsManager;
        internal ShowPermissionsCommand(PRIRORA.SolraLor.Domains.DomainsManager domainsManager,
                                                 PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase Command
        {
            get
            {
                // All four filters are switch-value arguments, so any combination may be given,
                // including none.
                return new Cmd("SHOW",
                                "Show permissions.",
                                Execute,
                                new SwitchValueArgument('c',
                                                         "appliesTo",
                                                         "Domain to which permissions apply {0}",
                                                         "(numerical Host ID OR a name string)"),
                                new SwitchValueArgument('d',
                                                         "target",
                                                         "Domain targeted by the permissions {0}",
                                                         "(dot-separated, numerical address OR domain name)"),
                                new SwitchValueArgument('p',
                                                         "priority",
                                                         "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                                new SwitchValueArgument('l',
                                                         "level",
                                                         "Level of ownership of the client (Guest or Owner)"));
            }
        }

        /// <summary>
        /// Starts from every permission and narrows the sequence once for each filter supplied. Any
        /// filter that cannot be resolved or parsed prints a message and ends the command before
        /// anything is listed.
        /// </summary>
        private void Execute(UserArgumentValues arguments)
        {
            IEnumerable<Permission> permissions = permissionsManager.Permissions;
            string appliesToName;
            if (arguments.GetValueForArgument("appliesTo", out appliesToName))
            {
                // The client is resolved through the shared NetTable from CoreComponentsImporter,
                // not through domainsManager. FullyMasked again serves as the "not found" result.
                PRIRORA.SolraLor.Address appliesTo = PRIRORA.SolraLor.CoreComponentsImporter.NetTableProvider.NetTable.Resolve(appliesToName, PRIRORA.SolraLor.Address.FullyMasked);
                if (appliesTo.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '" + appliesToName + "'");
                    return;
                }
                // Keeps only the permissions that apply to the resolved client address.
                permissions = permissions.ApplyingTo(appliesTo);
            }
            string targetName;
            if (arguments.GetValueForArgument("target", out targetName))
            {
                // Here an unresolvable target is detected by catching ArgumentException and by
                // checking for a masked address.
                try
                {
                    PRIRORA.SolraLor.Address target = domainsManager.Resolve(new PRIRORA.SolraLor.DomainName(targetName), PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.NONE);
                    if (target.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '" + targetName + "'");
                        return;
                    }
                    // Keeps the permissions whose target lies within the resolved target domain,
                    // not only exact matches.
                    permissions = permissions.TargetingDomainsWithin(target);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '" + targetName + "'");
                    return;
                }
            }
            try
            {
                Priority priority;
                // When no priority is given, the filter is skipped. Only an exception while
                // reading it counts as invalid.
                if (arguments.GetEnumValueForArgument<Priority>("priority", out priority))
                {
                    permissions = permissions.WithPriority(priority);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }
            try
            {
                OwnerLevel ownerLevel;
                // Owner level follows the same pattern as priority: absent means no filter, and an
                // exception means "Invalid ownership level".
                if (arguments.GetEnumValueForArgument<OwnerLevel>("level", out ownerLevel))
                {
                    permissions = permissions.WithOwnerLevel(ownerLevel);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }
            // Each remaining permission is printed with one leading space, matching the indent of
            // this command's error messages.
            foreach (Permission permission in permissions)
            {
                Console.WriteLine(" " + permission.ToDecoratedString());
            }
        }

    }
}
