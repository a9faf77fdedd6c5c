/*
 * Provides the TAG tagging command, which adds existing global tags to domains or, with -r,
 * removes them. Tag names and domain names are each comma-separated. Unknown tags and unresolved
 * domains are dropped, and the command stops only when none remain. One delegate from TagOperation
 * is chosen and applied to each distinct domain. A line per domain then reports success or
 * failure, keyed by the name looked up from the domain's address.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Diagnostics.Tagging;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    [Export(typeof(TaggingCommand))]
    internal sealed class TagDomainsCommand : TaggingCommand
    {
        #region Arguments

        private const string TagNamesArgument = "tagNames";
        private const string DomainNamesArgument = "domainNames";
        private const string RemoveArgument = "remove";

        #endregion

        private readonly GlobalTagsRegistry tagsRegistry;
        private readonly DomainsManager domainsManager;

        [ImportingConstructor]
        private TagDomainsCommand([Import]GlobalTagsRegistry tagsRegistry, [Import]DomainsManager domainsManager)
        {
            this.tagsRegistry = tagsRegistry;
            this.domainsManager = domainsManager;
        }

        public override CmdBase Cmd
        {
            get
            {
                // Binds TagDomains to two mandatory arguments and the 'r' switch, building a new
                // Cmd on each read.
                return new Cmd("TAG",
                    "Tags one or more domains.",
                    TagDomains,
                    new MandatoryArgument(TagNamesArgument, "Names of existing tags to be added to or removed from domains (comma separated)."),
                    new MandatoryArgument(DomainNamesArgument, "Full domain names of domains to be tagged/untagged."),
                    new SwitchArgument('r', RemoveArgument, "Indicates that the tags should be removed from the domains rather than be added to them."));
            }
        }

        private void TagDomains(UserArgumentValues args)
        {
            // Obtain tag name argument value.
            string tagNames;
            // Tag names are handled first, so the domain argument is never read if this fails.
            if (!args.GetValueForArgument(TagNamesArgument, out tagNames))
                return;

            // Resolve global tags.
            var tags = tagNames.Split(',')
                .Select(tagName => tagName.Trim())
                .Select(tagsRegistry.GetTag)
                .WhereNotNull()
                .ToArray();
            // Unknown names are dropped silently earlier. For example, "red, nosuch" keeps only
            // red, and this message appears only when none of the names matched.
            if (tags.Length == 0)
            {
                Console.WriteLine("No known global tags specified in {0}.", tagNames);
                return;
            }

            // Obtain domain names argument value.
            string domainNames;
            // Ends silently when no domain names value is obtained.
            if (!args.GetValueForArgument(DomainNamesArgument, out domainNames))
                return;

            // Resolve domains.
            var domains = domainNames.ProcessPlugin(domainsManager).Distinct().ToArray();
            // Names that resolved to no domain were already removed, and Distinct keeps repeated
            // domains from being changed twice.
            if (domains.Length == 0)
            {
                Console.WriteLine("No valid domains specified in {0}.", domainNames);
                return;
            }

            // At this point we should have a list of names of tags and a list of domains.

            // Decide whether to add or remove the tags and set up the function to use.
            var operation = new TagOperation
            {
                tagNames = tags.Select(tag => tag.Name).ToArray(), 
                tags = tags
            };
            var removing = args.ArgumentIsPresent(RemoveArgument);
            // The delegate is chosen once. RemoveFrom works from tag names, and AddTo works from
            // ITag objects.
            Func<Domain, bool> doThis = removing ? operation.RemoveFrom : operation.AddTo;

            // Each domain is changed while the dictionary is being built, in array order. A name
            // returned for two domains makes ToDictionary throw, and the earlier domains stay
            // changed.
            var resultsByName = domains.ToDictionary(LookupName, doThis);
            var successMessage = removing ? "Removed tags from " : "Added tags to ";
            var failureMessage = removing ? "Failed to remove tags from " : "Failed to add tags to ";

            // Each line joins the fixed prefix with the looked-up domain name. The bool returned
            // by the delegate picks the prefix.
            foreach (var pair in resultsByName)
                Console.WriteLine((pair.Value ? successMessage : failureMessage) + pair.Key);
        }

        /// <summary>
        /// The printed key comes from a reverse lookup of the domain's address in domainsManager.
        /// </summary>
        private DomainName LookupName(Domain domain)
        {
            return domainsManager.Lookup(domain.Address);
        }

        /// <summary>
        /// Holds both forms of the chosen tags, so that either method can be passed as a
        /// Func&lt;Domain, bool&gt;.
        /// </summary>
        sealed class TagOperation
        {
            /// <summary>
            /// Filled from the Name of each resolved tag, in the same order as tags.
            /// </summary>
            public string[] tagNames;
            public ITag[] tags;

            internal bool RemoveFrom(Domain domain)
            {
                // Passes names to RemoveTags and returns its result unchanged.
                return domain.RemoveTags(tagNames);
            }

            internal bool AddTo(Domain domain)
            {
                // Passes the tag objects to SetOrAddTags and returns its result unchanged.
                return domain.SetOrAddTags(tags);
            }
        }
    }
}
