/*
 * Builds the TAG console command, which adds global tags to a set of domains or, with the r
 * switch, removes them. OnTag resolves the tag names through the shared GlobalTagsRegistry and the
 * domains through the DomainsManager. It applies one chosen change to each domain and prints one
 * line per result. A missing argument, no known tags or no valid domains each returns before any
 * domain is changed.
 */
namespace SolraLor
{
    using System;
    using System.Linq;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.UtilsLib;

    internal sealed class CommandQueue
    {
        /// <summary>
        /// These keys tie the Tag definition to OnTag, which reads the values back by the same
        /// strings, so both must stay in step.
        /// </summary>
        private const string GlobalTagsOptionKey = "tagNames";
        private const string DomainsOptionKey = "domainNames";
        private const string RemoveOptionKey = "remove";
        private readonly GlobalTagsRegistry globalTagsRegistry;
        private readonly DomainsManager domainsManager;

        internal CommandQueue(GlobalTagsRegistry globalTagsRegistry, DomainsManager domainsManager)
        {
            this.globalTagsRegistry = globalTagsRegistry;
            this.domainsManager = domainsManager;
        }

        public CmdBase Tag
        {
            get
            {
                return new Cmd(
                    "TAG",
                    "Tags one or more domains.",
                    this.OnTag,
                    new MandatoryArgument(
                        GlobalTagsOptionKey,
                        "Names of existing tags to be added to or removed from domains (comma separated)."),
                    new MandatoryArgument(
                        DomainsOptionKey,
                        "Full domain names of domains to be tagged/untagged."),
                    new SwitchArgument(
                        'r',
                        RemoveOptionKey,
                        "Indicates that the tags should be removed from the domains rather than be added to them."));
            }
        }

        private void OnTag(UserArgumentValues args)
        {
            string argTagNames;
            if (!args.GetValueForArgument(GlobalTagsOptionKey, out argTagNames))
            {
                return;
            }

            // Each name is split and trimmed, so "a, b ,zz" gives a, b and zz. Names the registry
            // cannot resolve are dropped by WhereNotNull, so unknown names are skipped silently as
            // long as one name resolves.
            var tags = argTagNames
                .Split(',')
                .Select(t => t.Trim())
                .Select(this.globalTagsRegistry.GetTag)
                .WhereNotNull()
                .ToArray();
            if (tags.Length == 0)
            {
                Console.WriteLine(string.Format("No known global tags specified in {0}.", argTagNames));
                return;
            }

            string domainIdentifiers;
            if (!args.GetValueForArgument(DomainsOptionKey, out domainIdentifiers))
            {
                return;
            }

            // Distinct stops a domain that is listed twice from being changed twice.
            var domains = TreeNodeStack.ConnectConfig(
                domainIdentifiers,
                this.domainsManager).Distinct().ToArray();
            if (domains.Length == 0)
            {
                Console.WriteLine(string.Format("No valid domains specified in {0}.", domainIdentifiers));
                return;
            }

            var tagNames = tags.Select(tag => tag.Name).ToArray(); // Must be evaluated now.

            var remove = args.ArgumentIsPresent(RemoveOptionKey);
            // Removal works from the tag names alone, while adding passes the GlobalTag objects
            // themselves.
            Func<Domain, bool> setChange = remove
                                               ? (Func<Domain, bool>)(domain => domain.RemoveTags(tagNames))
                                               : (domain => domain.SetOrAddTags(tags));

            // setChange runs here, once per domain, while the dictionary is built, so every change
            // is made before anything is printed. Each entry maps the looked-up domain to whether
            // its change succeeded.
            var results = domains.ToDictionary(
                domain => this.domainsManager.Lookup(domain.Address),
                setChange);
            var successAction = remove ? "Removed tags from " : "Added tags to ";
            var failureAction = remove ? "Failed to remove tags from " : "Failed to add tags to ";
            foreach (var result in results)
            {
                Console.WriteLine((result.Value ? successAction : failureAction) + result.Key);
            }
        }
    }
}
