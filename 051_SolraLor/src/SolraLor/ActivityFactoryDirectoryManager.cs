/*
 * Builds the TAG console command, which adds existing global tags to a set of domains or, with the
 * -r switch, removes them, then prints one result line per domain. The handler turns the
 * comma-separated tag list into tag objects through the global tags registry and resolves the
 * domain list through the domains manager. It then hands both to a per-call context object, whose
 * methods serve as the key and value selectors when the result dictionary is built. The context
 * keeps a reference back to this manager so it can reach the domains manager for name lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Tagging and untagging domains
    /// </summary>
    internal sealed class ActivityFactoryDirectoryManager
    {
        private const string TagNamesArgument = "tagNames";
        private const string DomainNamesArgument = "domainNames";
        private const string RemoveArgument = "remove";
        private readonly GlobalTagsRegistry tagsRegistry;
        private readonly DomainsManager domainsManager;

        internal ActivityFactoryDirectoryManager(
            GlobalTagsRegistry tagsRegistry,
            DomainsManager domainsManager)
        {
            this.tagsRegistry = tagsRegistry;
            this.domainsManager = domainsManager;
        }

        /// <summary>
        /// Gets the command which tags/untags domains.
        /// </summary>
        public CmdBase BatchBuildServer
        {
            get
            {
                return new Cmd(
                    "TAG",
                    "Tags one or more domains.",
                    TagDomains,
                    new MandatoryArgument(TagNamesArgument, "Names of existing tags to be added to or removed from domains (comma separated)."),
                    new MandatoryArgument(DomainNamesArgument, "Full domain names of domains to be tagged/untagged."),
                    new SwitchArgument('r', RemoveArgument, "Indicates that the tags should be removed from the domains rather than be added to them.")
                );
            }
        }

        /// <summary>
        /// Returns quietly when a mandatory argument yields no value, and prints a message and
        /// stops when either list comes out empty; no domain is touched until both lists are known
        /// to be non-empty.
        /// </summary>
        private void TagDomains(UserArgumentValues args)
        {
            TaggingContext taggingContext = new TaggingContext();
            taggingContext.owner = this;

            string tagNamesArg;
            if (!args.GetValueForArgument(TagNamesArgument, out tagNamesArg))
            {
                return;
            }

            // Names for which GetTag yields null are dropped, so "a, b, zz" with only a and b
            // registered gives two tags; the command stops only when none of the names match.
            taggingContext.tags = tagNamesArg.Split(',')
                .Select(name => name.Trim())
                .Select(tagsRegistry.GetTag)
                .WhereNotNull()
                .ToArray();
            if (taggingContext.tags.Length == 0)
            {
                Console.WriteLine("No known global tags specified in " + tagNamesArg + ".");
                return;
            }

            string domainNamesArg;
            if (!args.GetValueForArgument(DomainNamesArgument, out domainNamesArg))
            {
                return;
            }

            // Distinct drops repeats of the same domain. ToDictionary throws if two entries
            // produce the same key, and domains handled before that point would already have been
            // changed.
            Domain[] domains = RegistryOptionsDirectoryManager.AttachComponent(
                domainNamesArg, domainsManager, IoStyle.ByName).Distinct().ToArray();
            if (domains.Length == 0)
            {
                Console.WriteLine("No valid domains specified in " + domainNamesArg + ".");
                return;
            }

            // Removal works on tag names and adding works on tag objects, so the context holds
            // both forms before the function is chosen.
            taggingContext.tagNames = taggingContext.tags.Select(tag => tag.Name).ToArray();
            var removeTags = args.ArgumentIsPresent(RemoveArgument);
            Func<Domain, bool> taggingFunction = removeTags
                ? (Func<Domain, bool>)taggingContext.RemoveTags
                : taggingContext.AddTags;
            // Tagging happens here, as a side effect of building the map: for each domain,
            // ToDictionary calls LookupName for the key and the chosen tagging function for the
            // value, so each bool is what that domain's add or remove call returned.
            Dictionary<DomainName, bool> resultMap = domains.ToDictionary(taggingContext.LookupName, taggingFunction);

            var doneMessage = removeTags ? "Removed tags from " : "Added tags to ";
            var failMessage = removeTags ? "Failed to remove tags from " : "Failed to add tags to ";
            foreach (var pair in resultMap)
            {
                Console.WriteLine((pair.Value ? doneMessage : failMessage) + pair.Key);
            }
        }

        /// <summary>
        /// Holds the state for one TAG invocation so that its instance methods can be passed as
        /// delegates to ToDictionary.
        /// </summary>
        private sealed class TaggingContext
        {
            public string[] tagNames;

            public ITag[] tags;

            public ActivityFactoryDirectoryManager owner;

            internal bool RemoveTags(Domain domain)
            {
                return domain.RemoveTags(tagNames);
            }

            internal bool AddTags(Domain domain)
            {
                return domain.SetOrAddTags(tags);
            }

            /// <summary>
            /// Looks up the domain's name from its address through the owning manager; this name is
            /// both the result map key and the text printed for the domain.
            /// </summary>
            internal DomainName LookupName(Domain domain)
            {
                return owner.domainsManager.Lookup(domain.Address);
            }
        }
    }
}
