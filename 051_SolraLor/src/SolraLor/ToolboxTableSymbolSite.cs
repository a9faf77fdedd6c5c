/*
 * Handles the TAG command, which adds existing global tags to a list of domains or, with the
 * remove switch, strips them. Tag names are looked up in the registry and unknown ones are
 * dropped. Domain names pass through the TogglePlugin extension, which splits, trims, resolves
 * them and drops any that match no domain; repeated entries are then removed. Each domain is
 * processed in turn, and a per-domain result line is printed, labelled by the value the domains
 * manager's Lookup gives for its address.
 */
namespace SolraLor
{
    using System;
    using System.Linq;

    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Implementation of the 'TAG' command.
    /// </summary>
    internal sealed class ToolboxTableSymbolSite
    {
        #region Public methods.

        internal ToolboxTableSymbolSite
        (
            GlobalTagsRegistry globalTagsRegistry,
            DomainsManager domains
        )
        {
            _globalTagsRegistry = globalTagsRegistry;
            _domains = domains;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public CmdBase DisposeFunction => new Cmd
        (
            "TAG",
            "Tags one or more domains.",
            HandleTagCommand,
            new MandatoryArgument
            (
                TagListArgName,
                "Names of existing tags to be added to or removed from domains (comma separated)."
            ),
            new MandatoryArgument
            (
                DomainListArgName,
                "Full domain names of domains to be tagged/untagged."
            ),
            new SwitchArgument
            (
                'r',
                ListSwitchArgStr,
                "Indicates that the tags should be removed from the domains rather than be added to them."
            )
        );

        #endregion

        #region Private methods.

        private void HandleTagCommand(UserArgumentValues userArgumentValues)
        {
            string tagList;

            if (!userArgumentValues.GetValueForArgument(TagListArgName, out tagList))
            {
                return;
            }

            // The list is split on commas, each name trimmed and looked up, and unknown names are
            // dropped. For example, "red, blue ,nope" yields just the red and blue tags when
            // "nope" is not registered.
            GlobalTag[] tags = tagList
                              .Split(',')
                              .Select(it => it.Trim())
                              .Select(_globalTagsRegistry.GetTag)
                              .WhereNotNull()
                              .ToArray()
                              ;

            // The command stops only when none of the names is known; a partly known list goes
            // ahead with the known tags and says nothing about the rest.
            if (tags.Length == 0)
            {
                Console.WriteLine("No known global tags specified in {0}.", tagList);
                return;
            }

            string domainList;

            if (!userArgumentValues.GetValueForArgument(DomainListArgName, out domainList))
            {
                return;
            }

            // Distinct drops repeated entries, so a domain named twice in the list is processed
            // once.
            Domain[] domains = domainList
                              .TogglePlugin(
                                   _domains
                               )
                              .Distinct()
                              .ToArray();

            // An empty array means no name in the list resolved to a domain.
            if (domains.Length == 0)
            {
                Console.WriteLine("No valid domains specified in {0}.", domainList);
                return;
            }

            // This local function captures the resolved tags. Removal passes the tag names, while
            // addition passes the tag objects, and each returns whether the change succeeded for
            // that domain.
            bool ProcessDomain(
                Domain domain,
                bool removeTags) => removeTags
                                        ? domain.RemoveTags(tags.Select(it => it.Name).ToArray())
                                        : domain.SetOrAddTags(tags)
                ;

            if (userArgumentValues.ArgumentIsPresent(ListSwitchArgStr))
            {
                // ToDictionary runs ProcessDomain on every domain while it builds the dictionary,
                // so all changes are made before the first line is printed. The dictionary keys
                // come from the domains manager's Lookup of each domain's address.
                foreach (var result in domains.ToDictionary(
                                                   it => _domains.Lookup(it.Address),
                                                   it => ProcessDomain(it, removeTags: true)
                                               )
                        )
                {
                    Console.WriteLine((result.Value ? "Removed tags from " : "Failed to remove tags from ") +
                                      result.Key);
                }
            }
            else
            {
                foreach (var result in domains.ToDictionary(
                                                   it => _domains.Lookup(it.Address),
                                                   it => ProcessDomain(it, removeTags: false)
                                               )
                        )
                {
                    Console.WriteLine((result.Value ? "Added tags to " : "Failed to add tags to ") + result.Key);
                }
            }
        }

        #endregion

        #region Private data members.

        private readonly GlobalTagsRegistry _globalTagsRegistry;
        private readonly DomainsManager _domains;

        private const string TagListArgName = "tagNames";
        private const string DomainListArgName = "domainNames";
        /// <summary>
        /// Long name of the 'r' switch that selects removal instead of addition.
        /// </summary>
        private const string ListSwitchArgStr = "remove";
        #endregion
    }
}
