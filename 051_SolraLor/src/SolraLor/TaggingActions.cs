/*
 * Provides the TAG command, which adds existing global tags to a set of domains, or removes them
 * when the r switch is given. Tag names are looked up in the global registry and domain names are
 * resolved through the domains manager. Unknown names of either kind are dropped without a
 * message, and the command stops only if none remain. Each domain's outcome is printed on its own
 * line.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class TaggingActions
    {
        private readonly GlobalTagsRegistry m_globalTagsRegister;
        private readonly DomainsManager m_domainsManager;
        private const string TAG_NAMES_ARGUMENT = "tagNames";
        private const string DOMAIN_NAMES_ARGUMENT = "domainNames";
        private const string REMOVE_SWITCH = "remove";

        internal TaggingActions(GlobalTagsRegistry globalTagsFactory, DomainsManager domainsManager)
        {
            m_globalTagsRegister = globalTagsFactory;
            m_domainsManager = domainsManager;
        }

        public CmdBase ADD_CMD
        {
            get { return new Cmd("TAG", "Tags one or more domains.", Tag, new MandatoryArgument(TAG_NAMES_ARGUMENT, "Names of existing tags to be added to or removed from domains (comma separated)."), new MandatoryArgument(DOMAIN_NAMES_ARGUMENT, "Full domain names of domains to be tagged/untagged."), new SwitchArgument('r', REMOVE_SWITCH, "Indicates that the tags should be removed from the domains rather than be added to them.")); }
        }

        private void Tag(UserArgumentValues argumentValues)
        {
            string tagNames;
            if (!argumentValues.GetValueForArgument(TAG_NAMES_ARGUMENT, out tagNames))
            {
                return;
            }

            // For example, "red, blue, nosuch" with only red and blue registered gives two tags,
            // and nosuch is dropped silently.
            var tags = tagNames.Split(',').Select(n => n.Trim()).Select(m_globalTagsRegister.GetTag).WhereNotNull().ToArray();
            
            if (tags.Length == 0)
            {
                Console.WriteLine("No known global tags specified in " + tagNames + ".");
                return;
            }

            string domainNames;
            if (!argumentValues.GetValueForArgument(DOMAIN_NAMES_ARGUMENT, out domainNames))
            {
                return;
            }

            // ToArray runs the lazy resolution once, and Distinct drops repeats under Domain's
            // equality, so a domain listed twice is changed once.
            var domains = domainNames.SplitDomains(m_domainsManager).Distinct().ToArray();

            if (domains.Length == 0)
            {
                Console.WriteLine("No valid domains specified in " + domainNames + ".");
                return;
            }

            // Removal works by tag name, while adding passes the tag objects themselves.
            var tagNamesToApply = tags.Select(t => t.Name).ToArray();
            var removing = argumentValues.ArgumentIsPresent(REMOVE_SWITCH);

            // Two lambdas have no common type of their own, so one is cast to give the conditional
            // operator a delegate type.
            Func<Domain, bool> applyTags = removing ? d => d.RemoveTags(tagNamesToApply) : (Func<Domain, bool>)(d => d.SetOrAddTags(tags));

            // Building the dictionary calls applyTags once per domain, so every change is made
            // here, before any output. If two domains look up to the same key, ToDictionary throws
            // ArgumentException.
            var changes = domains.ToDictionary(d => m_domainsManager.Lookup(d.Address), applyTags);

            var resultMessageHead = removing ? "Removed tags from " : "Added tags to ";
            var resultMessageFail = removing ? "Failed to remove tags from " : "Failed to add tags to ";

            foreach (var change in changes)
            {
                // A true value selects the success wording; the key is printed through its string
                // form.
                Console.WriteLine((change.Value ? resultMessageHead : resultMessageFail) + change.Key);
            }
        }
    }
}
