using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.CommandPackets;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{

    /// <summary>
    /// Allows global tags to be added to or removed from domains via the command-line console
    /// </summary>
    internal sealed class TagDomainsCommand
    {
        #region Switch and argument names

        /// <summary>
        /// The global tags to add/remove.
        /// </summary>
        private const string TagNamesArgument = "tagNames";

        /// <summary>
        /// The domains to tag/untag.
        /// </summary>
        private const string DomainNamesArgument = "domainNames";

        /// <summary>
        /// A switch that determines whether to remove or add the tags to the domains.
        /// </summary>
        private const string RemoveSwitch = "remove";

        #endregion

        #region Private members
        private readonly GlobalTagsRegistry tagsRegistry;
        private readonly DomainsManager domainsManager;
        #endregion

        internal TagDomainsCommand(GlobalTagsRegistry tagsRegistry,
                                      DomainsManager domainsManager)
        {
            this.tagsRegistry = tagsRegistry;
            this.domainsManager = domainsManager;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("TAG",
                   "Tags one or more domains.",
                   Execute,
                   new MandatoryArgument(TagNamesArgument, "Names of existing tags to be added to or removed from domains (comma separated)."),
                   new MandatoryArgument(DomainNamesArgument, "Full domain names of domains to be tagged/untagged."),
                   new SwitchArgument('r', RemoveSwitch, "Indicates that the tags should be removed from the domains rather than be added to them."));
                }
        }

        /// <summary>
        /// Adds or removes the named tags on each named domain and prints one success or failure
        /// line per domain.
        /// </summary>
        private void Execute(UserArgumentValues args)
        {
            #region Get valid named tags from arguments

            string tagNames;
            if (!args.GetValueForArgument(TagNamesArgument, out tagNames))
            {
                return;
            }

            // strip whitespace from any names
            var trimmedNames = tagNames.Split(',').Select(n => n.Trim());

            // parse each name into global tag so only valid ones are returned and return them as an array
            var tags = trimmedNames.Select(tag => tagsRegistry.GetTag(tag)).WhereNotNull().ToArray<ITag>();
            // Names that match no tag are dropped silently; the command only stops when none
            // match.
            if (tags.Length == 0)
            {
                System.Console.WriteLine("No known global tags specified in " + tagNames + ".");
                return;
            }

            #endregion

            #region Get valid domains from arguments

            string domNames;
            if (!args.GetValueForArgument(DomainNamesArgument, out domNames))
            {
                return;
            }

            // Distinct stops a domain listed twice from being processed twice, which would also
            // make ToDictionary throw on a duplicate key.
            var domains = BuilderEventArgsConditionSet.HideEmulator(domNames, domainsManager).Distinct().ToArray();
            if (domains.Length == 0)
            {
                System.Console.WriteLine("No valid domains specified in " + domNames + ".");
                return;
            }

            #endregion

            #region Perform operation
            // Removal works by name while adding takes the tag objects, so both forms are kept.
            var tagNameList = tags.Select(g => g.Name).ToArray();

            var removeTags = args.ArgumentIsPresent(RemoveSwitch);

            // work out the function we need to call based on whether removing the tags or adding them
            var op = removeTags ? (System.Func<Domain, bool>)(domain => domain.RemoveTags(tagNameList))
                                : (System.Func<Domain, bool>)(domain => domain.SetOrAddTags(tags));

            // perform operation and retrieve the results in a dictionary
            var results = domains.ToDictionary(d => domainsManager.Lookup(d.Address), op);

            // print out what was done
            var successString = removeTags ? "Removed tags from " : "Added tags to ";
            var failureString = removeTags ? "Failed to remove tags from " : "Failed to add tags to ";
            foreach (var result in results)
            {
                System.Console.WriteLine((result.Value ? successString : failureString) + result.Key);
            }
            #endregion
        }
    }
}
