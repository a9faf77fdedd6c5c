/*
 * Handles the TAG console command, which adds or removes global tags on a set of domains. Execute
 * first turns the comma-separated tag names into known tags and stops if none are found. It then
 * turns the domain names into distinct Domain objects, again stopping if none remain. Each tag
 * change runs once per domain, and a success or failure line is printed for each domain.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using static System.Console;

namespace SolraLor
{
    internal sealed class TagDomainsCommand
    {
        private const string TagNamesArgument = "tagNames";

        private const string DomainNamesArgument = "domainNames";

        private const string RemoveArgument = "remove";

        private readonly GlobalTagsRegistry tagsRegistry;

        private readonly DomainsManager domainsManager;

        internal TagDomainsCommand(GlobalTagsRegistry tagsRegistry, DomainsManager domainsManager)
        {
            this.tagsRegistry = tagsRegistry;
            this.domainsManager = domainsManager;
        }

        [NotNull]
        public CmdBase Command => new Cmd("TAG",
            "Tags one or more domains.",
            Execute,
            new MandatoryArgument(TagNamesArgument,
                "Names of existing tags to be added to or removed from domains (comma separated)."),
            new MandatoryArgument(DomainNamesArgument,
                "Full domain names of domains to be tagged/untagged."),
            new SwitchArgument('r', RemoveArgument,
                "Indicates that the tags should be removed from the domains rather than be added to them.")
        );

        private void Execute(UserArgumentValues arguments)
        {
            if (!arguments.GetValueForArgument(TagNamesArgument, out string tag_names))
                return;
            // Example: with "red, blue, nosuch", nosuch is dropped silently if the registry has no
            // such tag. The command stops only when none of the names match a known tag.
            ITag[] tags = tag_names.Split(',')
                .Select(name => name.Trim())
                .Select(tagsRegistry.GetTag)
                .WhereNotNull()
                .ToArray();
            if (tags.Length == 0)
            {
                WriteLine("No known global tags specified in " + tag_names + ".");
                return;
            }

            if (!arguments.GetValueForArgument(DomainNamesArgument, out string domain_names))
                return;
            // Distinct removes a domain listed twice, so it is tagged only once and gets only one
            // output line.
            var domainsAffected = domain_names.ToDomains(domainsManager)
                .Distinct()
                .ToArray();
            if (domainsAffected.Length == 0)
            {
                WriteLine("No valid domains specified in " + domain_names + ".");
                return;
            }

            // Removal works on tag names, while adding passes the tag objects themselves, so both
            // forms are prepared.
            string[] tagNameList = tags.Select(tag => tag.Name)
                .ToArray();
            bool removingTags = arguments.ArgumentIsPresent(RemoveArgument);
            // ToDictionary calls the selected tag operation for each domain as the dictionary is
            // built, which is when the tags actually change. Keys come from looking up each
            // domain's address, and ToDictionary throws if two domains give the same DomainName.
            Dictionary<DomainName, bool> completion = domainsAffected.ToDictionary(
                domain => domainsManager.Lookup(domain.Address),
                removingTags
                    ? (System.Func<PRIRORA.SolraLor.Domains.Domain, bool>) (domain => domain.RemoveTags(tagNameList))
                    : domain => domain.SetOrAddTags(tags));
            // The prompts are chosen once so the report lines match the operation that was run.
            string okPrompt = removingTags ? "Removed tags from " : "Added tags to ";
            string failPrompt = removingTags ? "Failed to remove tags from " : "Failed to add tags to ";
            // Each line pairs the prompt chosen by that domain's boolean result with the domain
            // name used as the key.
            foreach (var pair in completion)
                WriteLine((pair.Value
                            ? okPrompt
                            : failPrompt)
                          + pair.Key);
        }
    }
}
