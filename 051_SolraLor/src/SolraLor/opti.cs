/*
 * Defines console commands for a command interpreter that list and assign domain groups, create,
 * list, delete and apply global tags, and add or remove permissions. Each command class keeps
 * references to the managers it needs and builds a fresh Cmd from its Command property, pairing a
 * handler lambda with the arguments the interpreter should accept. TaggingCmds and PermissionCmds
 * gather their commands under a named CmdLevel. Handlers read arguments from ModeParam, turn
 * domain names into addresses through the managers, call a manager operation and print the outcome
 * with Console.WriteLine rather than returning it. The file also holds a comma-list-to-domains
 * helper and an abstract base for domains that contain sub-domains.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor
{
    /// <summary>
    /// Abstract base for a domain that contains other domains: subclasses supply name-to-address
    /// resolution, the reverse lookup, access to sub-domains and their arrangement, while Add and
    /// Remove here return false for any argument and change no state.
    /// </summary>
    abstract class CompositeDomain : ServerStackGroupAttribute, IHasSubDomains, IGetsDomains
    {
        public abstract Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle);

        public abstract DomainName Lookup(Address address, List<string> fields);

        public bool Add(Domain domain)
        {
            return false;
        }

        public bool Remove(Address address)
        {
            return false;
        }

        public abstract IEnumerable<Domain> SubDomains { get; }

        /// <summary>
        /// Abstract member each subclass must implement; it yields a sequence of domains.
        /// </summary>
        public abstract IEnumerable<Domain> TestSelectionAndClearServer();

        public abstract Arrangement ArrangementOfSubDomains { get; }

        /// <summary>
        /// Subclasses return the contained domain at the given address.
        /// </summary>
        public abstract Domain Get(Address address);
    }

    static class DomainListExtensions
    {
        /// <summary>
        /// Turns a comma-separated list of domain names into the matching Domain objects, using the
        /// manager for both name-to-address and address-to-domain steps. For example "alpha, beta"
        /// becomes the names "alpha" and "beta", each resolved to an address and then to a domain.
        /// WhereNotNull drops entries for which GetDomain gave null, so the result can be shorter
        /// than the list. The query is deferred: nothing is resolved until the caller enumerates
        /// it.
        /// </summary>
        public static IEnumerable<Domain> ToDomains(this string report, DomainsManager manager, RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle))
        {
            return report.Split(',')
                .Select(s => s.Trim())
                .Select(s => new DomainName(s.Trim()))
                .Select(d => manager.Resolve(d, ioStyle))
                .Select(a => manager.GetDomain(a))
                .WhereNotNull();
        }
    }

    /// <summary>
    /// Builds the GROUP command, whose behaviour depends on which optional arguments are given.
    /// </summary>
    sealed class GroupCmd
    {
        internal GroupCmd(NetManager manager)
        {
            _manager = manager;
        }

        public CmdBase Command
        {
            get
            {
                // The handler picks one of four modes by argument presence: no groupName lists
                // every group name; groupName alone lists that group's index/name pairs; groupName
                // with groupIndex prints the single domain at that index; all three assign the
                // host to that group slot. An exception from any of these manager calls is caught
                // and printed instead of propagating.
                var cmd = new Cmd("GROUP", "Show groups and assign hosts to groups.",
                                    ModeParam =>
                                    {
                                        try
                                        {
                                            string groupName;
                                            if (ModeParam.GetValueForArgument("groupName", out groupName))
                                            {
                                                int index;
                                                // groupIndex is only examined once groupName is
                                                // present, and host only once groupIndex is present,
                                                // so a host given without an index falls into the
                                                // listing mode.
                                                if (ModeParam.GetInt32ValueForArgument("groupIndex", out index))
                                                {
                                                    // The parsed int is narrowed to ushort to build the
                                                    // group Index.
                                                    var groupIndex = new Index((ushort)index);
                                                    string specification;
                                                    if (ModeParam.GetValueForArgument("host", out specification))
                                                    {
                                                        // specification may be a numeric host ID or a name;
                                                        // the handler treats a fully masked result as "could
                                                        // not resolve" and stops before touching any group.
                                                        var address = _manager.Table.Resolve(specification, Address.FullyMasked);
                                                        if (address.IsFullyMasked)
                                                        {
                                                            Console.WriteLine(string.Format("Unable to resolve domain '{0}'", specification));
                                                            return;
                                                        }

                                                        // The group name and index together identify the
                                                        // slot; AssignToGroup's boolean result alone decides
                                                        // which message is printed.
                                                        var groupingId = new GroupingID(groupName, groupIndex);
                                                        if (_manager.Domains.AssignToGroup(address, groupingId))
                                                        {
                                                            Console.WriteLine(string.Format("Assigned host to group '{0}' index: {1}", groupName, index));
                                                        }
                                                        else
                                                        {
                                                            Console.WriteLine("Failed to assign host to group");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        var group = _manager.Domains.GetGroup(groupName);
                                                        // The group is indexed directly by the Index value;
                                                        // any exception from a missing group or slot is
                                                        // reported by the catch below.
                                                        var domain = group[groupIndex];
                                                        Console.WriteLine(string.Format("{0}.{1}: {2}", groupName, index, domain.Name));
                                                    }
                                                }
                                                else
                                                {
                                                    // Each entry pairs an index (Key) with a domain, of
                                                    // which only the Name is printed.
                                                    foreach (var kvp in _manager.Domains.GetGroup(groupName))
                                                    {
                                                        Console.WriteLine(string.Format("{0}: {1}", kvp.Key, kvp.Value.Name));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                foreach (var name in _manager.Domains.GroupNames)
                                                {
                                                    Console.WriteLine(string.Format("{0}", name));
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            Console.WriteLine(string.Format("Encountered error: {0}", e.Message));
                                        }
                                    },
                                    new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                                    new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                                    new OptionalArgument("host", "The host to assign {0}", "(numerical Host ID OR a name string)"));
                return cmd;
            }
        }

        readonly NetManager _manager;
    }

    /// <summary>
    /// Builds the CREATE command, which registers a new global tag in the registry.
    /// </summary>
    sealed class CreateTagCmd
    {
        internal CreateTagCmd(GlobalTagsRegistry manager)
        {
            _manager = manager;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("CREATE", "Creates a global tag.",
                               ModeParam =>
                               {
                                   string name;
                                   // name is a mandatory argument; if it cannot be read the
                                   // handler returns without printing anything.
                                   if (!ModeParam.GetValueForArgument(NameProperty, out name))
                                   {
                                       return;
                                   }

                                   // Names may contain only letters, digits and whitespace: "cold
                                   // store 2" is accepted, "cold-store" is rejected before the
                                   // registry is consulted.
                                   if (!name.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
                                   {
                                       Console.WriteLine(string.Format("{0} is not a valid tag name.", name));
                                       return;
                                   }

                                   // The -t switch carries no value; its mere presence makes the
                                   // tag top-level.
                                   var isTopLevel = ModeParam.ArgumentIsPresent(TopLevelProperty);
                                   // RegisterTag signals failure by returning null; the success
                                   // message prints the returned tag object itself.
                                   var tag = _manager.RegisterTag(name, isTopLevel);
                                   if (tag == null)
                                   {
                                       Console.WriteLine(string.Format("Failed to create new tag {0}.", name));
                                       return;
                                   }

                                   Console.WriteLine(string.Format("Created {0}.", tag));
                               },
                               new MandatoryArgument(NameProperty, "Name of the tag."),
                               new SwitchArgument('t', TopLevelProperty, "Include to indicate that the tag should be top-level."));
            }
        }

        /// <summary>
        /// Argument names shared between the handler's lookups and the argument declarations, so
        /// the two must stay identical.
        /// </summary>
        const string NameProperty = "name";
        const string TopLevelProperty = "topLevel";
        readonly GlobalTagsRegistry _manager;
    }

    sealed class ListTagsCmd
    {
        internal ListTagsCmd(GlobalTagsRegistry manager)
        {
            _manager = manager;
        }

        public CmdBase Command
        {
            get
            {
                // LIST takes no arguments and hands the private List method to Cmd as its handler.
                return new Cmd("LIST", "Lists global tags.", List);
            }
        }

        /// <summary>
        /// Prints a count line and a table of every global tag, or a single message when the
        /// registry reports no tags.
        /// </summary>
        void List()
        {
            var tags = _manager.AllTags;
            if (tags.Length == 0)
            {
                Console.WriteLine("No global tags.");
                return;
            }

            Console.WriteLine(string.Format("Number of global tags: {0}", tags.Length));
            Console.WriteLine(GlobalTagsTabulator.Tabulate(tags, false));
        }

        /// <summary>
        /// One static tabulator serves all instances; its three columns show each tag's name, uid
        /// and top-level flag, the last rendered via ToCheckMarkString.
        /// </summary>
        static readonly Tabulator<GlobalTag> GlobalTagsTabulator =
            new Tabulator<GlobalTag>(new ColumnDefinition<GlobalTag>("name", tag => tag.Name),
                                     new ColumnDefinition<GlobalTag>("uid", tag => tag.Uid),
                                     new ColumnDefinition<GlobalTag>("top-level", tag => tag.IsTopLevel.ToCheckMarkString()));

        readonly GlobalTagsRegistry _manager;
    }

    /// <summary>
    /// Builds the DELETE command, which removes a global tag by name.
    /// </summary>
    sealed class DeleteTagCmd
    {
        internal DeleteTagCmd(GlobalTagsRegistry manager)
        {
            _manager = manager;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("DELETE", "Deletes a global tag.",
                               ModeParam =>
                               {
                                   string name;
                                   if (!ModeParam.GetValueForArgument(NameProperty, out name))
                                   {
                                       return;
                                   }

                                   // This check accepts letters, digits and whitespace, like the
                                   // check in CREATE.
                                   if (!name.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
                                   {
                                       Console.WriteLine(string.Format("{0} is not a valid tag name.", name));
                                       return;
                                   }

                                   // DeregisterTag's boolean result decides the message; when it
                                   // returns false the name is echoed in the failure text.
                                   if (!_manager.DeregisterTag(name))
                                   {
                                       Console.WriteLine(string.Format("Failed to remove tag with name {0}.", name));
                                       return;
                                   }

                                   Console.WriteLine(string.Format("Removed {0}.", name));
                               },
                               new MandatoryArgument(NameProperty, "Name of the tag."));
            }
        }

        const string NameProperty = "name";
        readonly GlobalTagsRegistry _manager;
    }

    /// <summary>
    /// Builds the TAG command, which adds global tags to, or removes them from, one or more
    /// domains.
    /// </summary>
    sealed class TagDomainsCmd
    {
        internal TagDomainsCmd(GlobalTagsRegistry tagsHandler, DomainsManager domainsHandler)
        {
            _tagsRegistry = tagsHandler;
            _domainsHandler = domainsHandler;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("TAG", "Tags one or more domains.",
                               ModeParam =>
                               {
                                   string tagNames;
                                   if (!ModeParam.GetValueForArgument(TagNamesProperty, out tagNames))
                                   {
                                       return;
                                   }

                                   // The comma-separated tag names are trimmed and looked up one
                                   // by one; names the registry does not return are dropped, so
                                   // "red, nosuch" keeps only red if red is registered.
                                   ITag[] validGlobalTags =
                                       tagNames.Split(',')
                                               .Select(s => s.Trim())
                                               .Select(globalTagName => _tagsRegistry.GetTag(globalTagName))
                                               .WhereNotNull()
                                               .ToArray();

                                   // With no known tag left the handler stops before it even reads
                                   // the domain list.
                                   if (validGlobalTags.Length == 0)
                                   {
                                       Console.WriteLine(string.Format("No known global tags specified in {0}.", tagNames));
                                       return;
                                   }

                                   string domainNames;
                                   if (!ModeParam.GetValueForArgument(DomainNamesProperty, out domainNames))
                                   {
                                       return;
                                   }

                                   var domains = domainNames.ToDomains(_domainsHandler, default(RoutingAssignerArgs.IoStyle))
                                                          .Distinct()
                                                          .ToArray();
                                   if (domains.Length == 0)
                                   {
                                       Console.WriteLine(string.Format("No valid domains specified in {0}.", domainNames));
                                       return;
                                   }

                                   // Removal works on tag names while adding passes the ITag
                                   // objects themselves, so both forms are prepared from the same
                                   // validated tags.
                                   var tagsForOperation = validGlobalTags.Select(t => t.Name)
                                                                         .ToArray();
                                   var removeTags = ModeParam.ArgumentIsPresent(RemoveProperty);
                                   // The -r switch picks which delegate runs; each returns whether
                                   // the change succeeded on that domain.
                                   Func<Domain, bool> operation =
                                   removeTags ? (Func<Domain, bool>) (d => d.RemoveTags(tagsForOperation)) : d => d.SetOrAddTags(validGlobalTags);
                                   // The operation runs while the dictionary is built, so every
                                   // domain is modified before any message is printed; each result
                                   // is keyed by the name the manager looks up for that domain's
                                   // address.
                                   var applyTagsOperationResults = domains.ToDictionary(d => _domainsHandler.Lookup(d.Address), operation);
                                   var successMessage = removeTags ? "Removed tags from " : "Added tags to ";
                                   var failMessage = removeTags ? "Failed to remove tags from " : "Failed to add tags to ";
                                   // One line per domain, choosing the success or failure prefix
                                   // from the operation's boolean and appending the looked-up
                                   // domain name.
                                   foreach (var kvp in applyTagsOperationResults)
                                   {
                                       Console.WriteLine((kvp.Value
                                                              ? successMessage
                                                              : failMessage) + kvp.Key);
                                   }
                               },
                               new MandatoryArgument(TagNamesProperty, "Names of existing tags to be added to or removed from domains (comma separated)."),
                               new MandatoryArgument(DomainNamesProperty, "Full domain names of domains to be tagged/untagged."),
                               new SwitchArgument('r', RemoveProperty, "Indicates that the tags should be removed from the domains rather than be added to them."));
            }
        }

        const string TagNamesProperty = "tagNames";
        const string DomainNamesProperty = "domainNames";
        const string RemoveProperty = "remove";
        readonly GlobalTagsRegistry _tagsRegistry;
        readonly DomainsManager _domainsHandler;
    }

    /// <summary>
    /// Groups the tagging commands under a single "Tagging" command level.
    /// </summary>
    class TaggingCmds
    {
        /// <summary>
        /// Initialised in the field declaration, so the level exists before the constructor body
        /// adds commands to it through Cmd.
        /// </summary>
        readonly CmdLevel _tagging = new CmdLevel("Tagging", "Interact with metadata tags.");

        /// <summary>
        /// Registers CREATE, DELETE, LIST and TAG in that order; the first three share only the tag
        /// registry, while TAG also needs the domains manager to resolve domain names.
        /// </summary>
        internal TaggingCmds(GlobalTagsRegistry registry, DomainsManager domainsManager)
        {
            var createTag = new CreateTagCmd(registry);
            Cmd.AddCmd(createTag.Command);

            var deleteTag = new DeleteTagCmd(registry);
            Cmd.AddCmd(deleteTag.Command);

            var listTags = new ListTagsCmd(registry);
            Cmd.AddCmd(listTags.Command);

            var tagDomains = new TagDomainsCmd(registry, domainsManager);
            Cmd.AddCmd(tagDomains.Command);
        }

        internal CmdLevel Cmd
        {
            get { return _tagging; }
        }
    }

    /// <summary>
    /// Builds the ADD command, which registers a permission between two domains.
    /// </summary>
    sealed class AddPermissionCmd
    {
        internal AddPermissionCmd(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            _domainsManager = domainsManager;
            _permissionsManager = permissionsManager;
        }

        internal CmdBase Command
        {
            get
            {
                // Each step that can fail prints its own message and returns before the permission
                // is built, so a bad domain or enum value never reaches the permissions manager;
                // other exceptions are caught and printed.
                var cmd = new Cmd("ADD", "Add a permission to the database.",
                                  ModeParam =>
                                  {
                                      try
                                      {
                                          string appliesTo;
                                          ModeParam.GetValueForArgument("appliesTo", out appliesTo);
                                          // appliesTo is resolved with the default ioStyle; a
                                          // fully masked address is treated as an unresolved
                                          // domain.
                                          var from = _domainsManager.Resolve(new DomainName(appliesTo), default(RoutingAssignerArgs.IoStyle));
                                          if (from.IsFullyMasked)
                                          {
                                              Console.WriteLine(string.Format("Unable to resolve domain '{0}'", appliesTo));
                                              return;
                                          }
                                          string target;
                                          ModeParam.GetValueForArgument("target", out target);
                                          // The target is resolved the same way, with its own
                                          // failure message.
                                          var to = _domainsManager.Resolve(new DomainName(target), default(RoutingAssignerArgs.IoStyle));
                                          if (to.IsFullyMasked)
                                          {
                                              Console.WriteLine(string.Format("Unable to resolve target '{0}'", target));
                                              return;
                                          }
                                          Priority priority;
                                          // priority and level must parse into their enums; either
                                          // failure ends the command.
                                          if (!ModeParam.GetEnumValueForArgument("priority", out priority))
                                          {
                                              Console.WriteLine("Invalid priority");
                                              return;
                                          }
                                          OwnerLevel ownerLevel;
                                          if (!ModeParam.GetEnumValueForArgument("level", out ownerLevel))
                                          {
                                              Console.WriteLine("Invalid ownership level");
                                              return;
                                          }
                                          ControlLevel controlLevel;
                                          // control is optional: when it is absent or does not
                                          // parse, the permission gets ControlLevel.Listener.
                                          if (!ModeParam.GetEnumValueForArgument("control", out controlLevel))
                                          {
                                              controlLevel = ControlLevel.Listener;
                                          }
                                          // The constructor takes ownerLevel before priority, the
                                          // reverse of the order in which the arguments are read.
                                          var permission = new Permission(from, to, ownerLevel, priority, controlLevel);
                                          // Only Result.Success counts as success; any other
                                          // Result value is printed in the failure message.
                                          var result = _permissionsManager.Register(permission);
                                          if (result == Result.Success)
                                          {
                                              Console.WriteLine("Registered permission OK");
                                          }
                                          else
                                          {
                                              Console.WriteLine(string.Format("Failed to register permission: {0}", result));
                                          }
                                      }
                                      catch (Exception e)
                                      {
                                          Console.WriteLine(string.Format("Encountered an error adding permission: {0}", e.Message));
                                      }
                                  },
                                  new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                                  new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
                                  new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                                  new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                                  new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'"));
                return cmd;
            }
        }

        readonly DomainsManager _domainsManager;
        readonly PermissionsManager _permissionsManager;
    }

    /// <summary>
    /// Groups the permission commands under a single "Permission" command level.
    /// </summary>
    class PermissionCmds
    {
        /// <summary>
        /// Initialised in the field declaration so the constructor can add commands to it through
        /// Cmd.
        /// </summary>
        readonly CmdLevel _permission = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

        /// <summary>
        /// Registers ADD, then REMove, then the command exposed by
        /// StoreDictionaryGroupAttribute.AttachConnection, all built from the same pair of
        /// managers.
        /// </summary>
        internal PermissionCmds(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            var permissionAdd = new AddPermissionCmd(domainsManager, permissionsManager);
            Cmd.AddCmd(permissionAdd.Command);

            var permissionRemove = new RemovePermissionCmd(domainsManager, permissionsManager);
            Cmd.AddCmd(permissionRemove.Command);

            var permissionInfo = new StoreDictionaryGroupAttribute(domainsManager, permissionsManager);
            Cmd.AddCmd(permissionInfo.AttachConnection);
        }

        internal CmdLevel Cmd
        {
            get { return _permission; }
        }
    }

    /// <summary>
    /// Builds the REMove command, which deletes the permission between a client domain and a
    /// target.
    /// </summary>
    sealed class RemovePermissionCmd
    {
        internal RemovePermissionCmd(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            _domainsManager = domainsManager;
            _permissionsManager = permissionsManager;
        }

        internal CmdBase Command
        {
            get
            {
                var cmd = new Cmd("REMove", "Remove a permission from the database.",
                                  ModeParam =>
                                  {
                                      try
                                      {
                                          string appliesTo;
                                          ModeParam.GetValueForArgument("appliesTo", out appliesTo);
                                          // The client is resolved with the default ioStyle; a
                                          // fully masked address stops the command with an "unable
                                          // to resolve" message.
                                          var from = _domainsManager.Resolve(new DomainName(appliesTo), default(RoutingAssignerArgs.IoStyle));
                                          if (from.IsFullyMasked)
                                          {
                                              Console.WriteLine(string.Format("Unable to resolve client '{0}'", appliesTo));
                                              return;
                                          }
                                          string target;
                                          ModeParam.GetValueForArgument("target", out target);
                                          // The target address is passed to Deregister as
                                          // resolved; the Result returned for the pair decides the
                                          // message.
                                          var to = _domainsManager.Resolve(new DomainName(target), default(RoutingAssignerArgs.IoStyle));
                                          var result = _permissionsManager.Deregister(from, to);
                                          // Only Result.Success is reported as a removal; any
                                          // other value is printed, and exceptions are caught and
                                          // printed below.
                                          if (result == Result.Success)
                                          {
                                              Console.WriteLine("Removed permission OK");
                                          }
                                          else
                                          {
                                              Console.WriteLine(string.Format("Failed to remove permission: {0}", result));
                                          }
                                      }
                                      catch (Exception e)
                                      {
                                          Console.WriteLine(string.Format("Encountered an error removing permission: {0}", e.Message));
                                      }
                                  },
                                  new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                                  new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"));
                return cmd;
            }
        }

        readonly DomainsManager _domainsManager;
        readonly PermissionsManager _permissionsManager;
    }
}
