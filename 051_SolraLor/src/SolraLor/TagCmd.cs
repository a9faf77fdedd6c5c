/*
 * Defines the tagging console commands for creating, deleting and listing global tags, and for
 * adding tags to or removing them from domains. Every command works against the same
 * GlobalTagsRegistry, and the domain command also uses a DomainsManager to resolve names. TagCmds
 * builds one of each and attaches them to a "Tagging" command level. Handlers validate their input
 * and then call the registry or the domains, printing each outcome to the console.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Command object that has the ability to create global tags via the Net Manager
    /// command-line interface.
    /// </summary>
    internal sealed class CreateTagCmd
    {
        /// <summary>
        /// These keys must match the names passed to GetValueForArgument and ArgumentIsPresent in
        /// Execute.
        /// </summary>
        const string NAME_ARG_KEY = "name";
        const string TOP_LEVEL_ARG_KEY = "topLevel";

        readonly GlobalTagsRegistry globalTagsRegistry;

        internal CreateTagCmd(GlobalTagsRegistry globalTagsRegistry)
        {
            this.globalTagsRegistry = globalTagsRegistry;
        }

        /// <summary>
        /// Gets the fully initialized command object.
        /// </summary>
        public CmdBase Command
        {
            get
            {
                return new Cmd(
                    "CREATE",
                    "Creates a global tag.",
                    Execute,
                    new MandatoryArgument(NAME_ARG_KEY, "Name of the tag."),
                    new SwitchArgument('t', TOP_LEVEL_ARG_KEY, "Include to indicate that the tag should be top-level."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            string name;
            if (false == args.GetValueForArgument(NAME_ARG_KEY, out name))
            {
                return;
            }
            // Letters, digits and whitespace are allowed, so "Site A" passes and "site-a" is
            // rejected. DeleteTagCmd accepts only letters and digits, so a name containing a space
            // passes here but not that command's check.
            if (name.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)) == false)
            {
                Console.WriteLine(name + " is not a valid tag name.");
                return;
            }

            bool isTopLevel = args.ArgumentIsPresent(TOP_LEVEL_ARG_KEY);
            // The switch's presence alone decides whether the tag is top-level. A null result from
            // the registry is reported as failure.
            var newTag = globalTagsRegistry.RegisterTag(name, isTopLevel);

            if (newTag is null)
            {
                Console.WriteLine("Failed to create new tag " + name + ".");
                return;
            }

            Console.WriteLine(string.Format("Created {0}.", newTag));
        }
    }

    /// <summary>
    /// Command object that can be used to enumerate global tags on the Net Manager
    /// command-line interface.
    /// </summary>
    internal sealed class ListTagsCmd
    {
        /// <summary>
        /// The table layout is built once and shared by every instance. It has one row per tag,
        /// with name, uid and a check-mark for top-level.
        /// </summary>
        static readonly Tabulator<GlobalTag> tabulator =
            new Tabulator<GlobalTag>(
                new ColumnDefinition<GlobalTag>("name", tag => tag.Name),
                new ColumnDefinition<GlobalTag>("uid", tag => tag.Uid),
                new ColumnDefinition<GlobalTag>("top-level", tag => tag.IsTopLevel.ToCheckMarkString()));

        readonly GlobalTagsRegistry globalTagsRegistry;

        internal ListTagsCmd(GlobalTagsRegistry globalTagsRegistry)
        {
            this.globalTagsRegistry = globalTagsRegistry;
        }

        /// <summary>
        /// Gets the fully initialized command object.
        /// </summary>
        public CmdBase Command
        {
            get
            {
                return new Cmd(
                    "LIST",
                    "Lists global tags.",
                    Execute);
            }
        }

        private void Execute()
        {
            var tags = globalTagsRegistry.AllTags;

            // An empty registry prints a message in place of an empty table.
            if (tags.Length == 0)
            {
                Console.WriteLine("No global tags.");
                return;
            }

            Console.WriteLine(string.Format("Number of global tags: {0}", tags.Length));
            Console.WriteLine(tabulator.Tabulate(tags, false));
        }
    }

    /// <summary>
    /// Command object that can be used to remove global tags on the Net Manager
    /// command-line interface.
    /// </summary>
    internal sealed class DeleteTagCmd
    {
        const string NAME_ARG_KEY = "name";

        readonly GlobalTagsRegistry globalTagsRegistry;

        internal DeleteTagCmd(GlobalTagsRegistry globalTagsRegistry)
        {
            this.globalTagsRegistry = globalTagsRegistry;
        }

        /// <summary>
        /// Gets the fully initialized command object.
        /// </summary>
        public CmdBase Command
        {
            get
            {
                return new Cmd(
                    "DELETE",
                    "Deletes a global tag.",
                    Execute,
                    new MandatoryArgument(NAME_ARG_KEY, "Name of the tag."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            string name;
            if (false == args.GetValueForArgument(NAME_ARG_KEY, out name))
            {
                return;
            }
            // Only letters and digits pass this check, with no whitespace, so a name like "Site A"
            // is rejected before the registry is asked.
            if (name.All(char.IsLetterOrDigit) == false)
            {
                Console.WriteLine(name + " is not a valid tag name.");
                return;
            }

            // A false return from the registry is the only failure signal, and it is printed with
            // the name.
            if (false == globalTagsRegistry.DeregisterTag(name))
            {
                Console.WriteLine("Failed to remove tag with name " + name + ".");
                return;
            }

            Console.WriteLine("Removed " + name + ".");
        }
    }

    /// <summary>
    /// Command object responsible for tagging/untagging domains on the Net Manager
    /// command-line interface.
    /// </summary>
    internal sealed class TagDomainsCmd
    {
        const string TAG_NAMES_ARG_KEY = "tagNames";
        const string DOMAIN_NAMES_ARG_KEY = "domainNames";
        const string REMOVE_ARG_KEY = "remove";

        readonly GlobalTagsRegistry globalTagsRegistry;
        readonly DomainsManager domainsManager;

        internal TagDomainsCmd(GlobalTagsRegistry globalTagsRegistry, DomainsManager domainsManager)
        {
            this.globalTagsRegistry = globalTagsRegistry;
            this.domainsManager = domainsManager;
        }

        /// <summary>
        /// Gets the fully initialized command object.
        /// </summary>
        public CmdBase Command
        {
            get
            {
                return new Cmd(
                    "TAG",
                    "Tags one or more domains.",
                    Execute,
                    new MandatoryArgument(TAG_NAMES_ARG_KEY, "Names of existing tags to be added to or removed from domains (comma separated)."),
                    new MandatoryArgument(DOMAIN_NAMES_ARG_KEY, "Full domain names of domains to be tagged/untagged."),
                    new SwitchArgument('r', REMOVE_ARG_KEY, "Indicates that the tags should be removed from the domains rather than be added to them."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            string tagNames;
            if (false == args.GetValueForArgument(TAG_NAMES_ARG_KEY, out tagNames))
            {
                return;
            }
            // Tag names that the registry does not know are dropped silently. With "alpha, nosuch"
            // where only alpha exists, the command goes on with one tag, and only when no name
            // resolves is it aborted.
            ITag[] tags = tagNames.Split(',')
                                .Select(tag => tag.Trim())
                                .Select(tag => globalTagsRegistry.GetTag(tag))
                                .WhereNotNull()
                                .ToArray();

            if (tags.Length == 0)
            {
                Console.WriteLine("No known global tags specified in " + tagNames + ".");
                return;
            }

            string domainNames;
            if (false == args.GetValueForArgument(DOMAIN_NAMES_ARG_KEY, out domainNames))
            {
                return;
            }
            // ResolveDomains likewise drops names that do not map to a domain. Distinct then
            // removes repeats according to Domain's equality, so the action runs once for each
            // distinct domain.
            var domains = domainNames.ResolveDomains(domainsManager)
                                      .Distinct()
                                      .ToArray();
            if (domains.Length == 0)
            {
                Console.WriteLine("No valid domains specified in " + domainNames + ".");
                return;
            }

            // Removal works by tag names while addition uses the tag objects, so the names are
            // precomputed for the remove lambda.
            string[] tagStrings = tags.Select(tag => tag.Name)
                                       .ToArray();
            bool remove = args.ArgumentIsPresent(REMOVE_ARG_KEY);
            // The action is chosen once from the remove switch and then applied to every domain.
            Func<Domain, bool> action = remove
                                        ? new Func<Domain, bool>(domain => domain.RemoveTags(tagStrings))
                                        : new Func<Domain, bool>(domain => domain.SetOrAddTags(tags));
            // ToDictionary calls the action as its value selector, so the tags actually change
            // while the dictionary is built. Keys are the names that Lookup returns for each
            // domain's address, and a repeated key would make ToDictionary throw.
            var results = domains.ToDictionary(domain => domainsManager.Lookup(domain.Address), action);
            string successPrefix = remove ? "Removed tags from " : "Added tags to ";
            string failPrefix = remove ? "Failed to remove tags from " : "Failed to add tags to ";
            foreach (var pair in results)
            {
                // Prints one line for each domain, picking the success or failure prefix from that
                // domain's boolean result.
                Console.WriteLine((pair.Value ? successPrefix : failPrefix) + pair.Key);
            }
        }
    }

    /// <summary>
    /// Command object that contains all of the I/O Net tag commands.
    /// </summary>
    internal class TagCmds
    {
        readonly CmdLevel tagLevel = new CmdLevel("Tagging", "Interact with metadata tags.");

        /// <summary>
        /// Each command object receives the shared registry, and only the tag-domains command also
        /// needs the domains manager.
        /// </summary>
        internal TagCmds(GlobalTagsRegistry globalTagsRegistry, DomainsManager domainsManager)
        {
            var createCmd = new CreateTagCmd(globalTagsRegistry);
            tagLevel.AddCmd(createCmd.Command);
            var removeCmd = new DeleteTagCmd(globalTagsRegistry);
            tagLevel.AddCmd(removeCmd.Command);
            var listCmd = new ListTagsCmd(globalTagsRegistry);
            tagLevel.AddCmd(listCmd.Command);
            var tagCmd = new TagDomainsCmd(globalTagsRegistry, domainsManager);
            tagLevel.AddCmd(tagCmd.Command);
        }

        /// <summary>
        /// Gets the fully populated parent command object.
        /// </summary>
        internal CmdLevel Cmd
        {
            get { return tagLevel; }
        }
    }
}
