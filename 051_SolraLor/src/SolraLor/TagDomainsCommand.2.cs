/*
 * TAG command for the tagging level. It resolves a comma-separated list of tag names against the
 * GlobalTagsRegistry, and a comma-separated list of domain names through the DomainsManager. It
 * then adds those tags to each domain or, with the remove switch, removes them, printing one
 * success or failure line per domain.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Tagging;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    [Export(typeof(TaggingCommand))]
    internal sealed class TagDomainsCommand : TaggingCommand
    {
        private const string TagNamesArgument = "tagNames";
        private const string DomainNamesArgument = "domainNames";
        private const string RemoveSwitch = "remove";

        private readonly GlobalTagsRegistry registry;
        private readonly DomainsManager domainsManager;

        [ImportingConstructor]
        private TagDomainsCommand(
            [Import] GlobalTagsRegistry registry,
            [Import] DomainsManager domainsManager)
        {
            this.registry = registry;
            this.domainsManager = domainsManager;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "TAG",
                    "Tags one or more domains.",
                    Execute,
                    new MandatoryArgument(TagNamesArgument, "Names of existing tags to be added to or removed from domains (comma separated)."),
                    new MandatoryArgument(DomainNamesArgument, "Full domain names of domains to be tagged/untagged."),
                    new SwitchArgument('r', RemoveSwitch, "Indicates that the tags should be removed from the domains rather than be added to them."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            string tagNames;
            if (!args.GetValueForArgument(TagNamesArgument, out tagNames))
                return;

            // Names for which GetTag returns null are dropped by WhereNotNull without a message.
            // For example, with "red, nosuch" where only red is registered, only red is applied.
            // The command stops only when no tag remains.
            var tags = tagNames.Split(',')
                .Select(name => name.Trim())
                .Select(registry.GetTag)
                .WhereNotNull()
                .ToArray<ITag>();
            if (tags.Length == 0)
            {
                Console.WriteLine("No known global tags specified in {0}.", tagNames);
                return;
            }

            string domainNames;
            if (!args.GetValueForArgument(DomainNamesArgument, out domainNames))
                return;

            // BuildMemory also drops names that yield no domain. Distinct then removes repeats
            // using Domain's equality, so a domain listed twice gets one action and one result
            // line.
            var domains = domainNames.BuildMemory(domainsManager)
                .Distinct()
                .ToArray();
            if (domains.Length == 0)
            {
                Console.WriteLine("No valid domains specified in {0}.", domainNames);
                return;
            }

            var tagNamesToUse = tags.Select(tag => tag.Name).ToArray();
            var remove = args.ArgumentIsPresent(RemoveSwitch);
            // Removal works by tag name, while adding passes the tag objects themselves. The bool
            // each returns is printed as success or failure.
            Func<Domain, bool> action = remove
                                            ? new Func<Domain, bool>(domain => domain.RemoveTags(tagNamesToUse))
                                            : domain => domain.SetOrAddTags(tags);

            // The action runs for each domain while the dictionary is built, so all tags are
            // applied before any output. Keys are the names looked up from each domain's address;
            // if two domains yield equal names, ToDictionary throws ArgumentException.
            var result = domains.ToDictionary(domain => domainsManager.Lookup(domain.Address), action);

            var successPrefix = remove ? "Removed tags from " : "Added tags to ";
            var failPrefix = remove ? "Failed to remove tags from " : "Failed to add tags to ";
            // Each line joins the success or failure prefix with the looked-up domain name.
            foreach (var entry in result)
                Console.WriteLine((entry.Value ? successPrefix : failPrefix) + entry.Key);
        }
    }
}
