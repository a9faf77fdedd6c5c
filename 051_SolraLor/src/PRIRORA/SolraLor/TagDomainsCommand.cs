/*
 * Implements the TAG command, which adds global tags to domains or, with the 'r' switch, removes
 * them. Tag names are split on commas and resolved through the registry, and unknown names are
 * dropped. Domain names go through the ProcessIcon extension and are then de-duplicated. The
 * chosen operation runs on every domain, and one result line is printed per domain, keyed by the
 * name looked up from its address.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Tagging;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    [Export(typeof(TaggingCommand))]
    internal sealed class TagDomainsCommand : TaggingCommand
    {
        private const string TagNamesArgument = "tagNames";
        private const string DomainNamesArgument = "domainNames";
        private const string RemoveArgument = "remove";

        private readonly GlobalTagsRegistry _registry;
        private readonly DomainsManager _domainsManager;

        [ImportingConstructor]
        private TagDomainsCommand([Import] GlobalTagsRegistry registry, [Import]DomainsManager domainsManager)
        {
            _registry = registry;
            _domainsManager = domainsManager;
        }

        public override CmdBase Cmd => new Cmd("TAG", "Tags one or more domains.", Execute,
                          new MandatoryArgument(TagNamesArgument, "Names of existing tags to be added to or removed from domains (comma separated)."),
                          new MandatoryArgument(DomainNamesArgument, "Full domain names of domains to be tagged/untagged."), 
                          new SwitchArgument('r', RemoveArgument, "Indicates that the tags should be removed from the domains rather than be added to them."));

        #region Methods



        private void Execute(UserArgumentValues args)
        {
            string tagNameList;

            if (!args.GetValueForArgument(TagNamesArgument, out tagNameList))
                return;

            // For example, "red, blue,nope" yields the red and blue tags if they are registered,
            // and "nope" is dropped silently; the command stops only when none are known.
            var tags = tagNameList.Split(',').Select(x => x.Trim()).Select(_registry.GetTag).WhereNotNull().ToArray();

            if(tags.Length == 0)
            {
                Console.WriteLine("No known global tags specified in {0}.", tagNameList);
                return;
            }

            string dnl;

            if (!args.GetValueForArgument(DomainNamesArgument, out dnl))
                return;

            // Distinct relies on Domain's own equality to remove duplicates.
            var domains = dnl.ProcessIcon(_domainsManager).Distinct().ToArray();

            if(domains.Length == 0)
            {
                Console.WriteLine("No valid domains specified in {0}.", dnl);
                return;
            }



            var remove = args.ArgumentIsPresent(RemoveArgument);

            string[] tagNames = tags.Select(x => x.Name).ToArray();

            // Removal works by tag names and addition by GlobalTag objects; the explicit Func
            // gives the conditional operator a type for its two lambdas.
            Func<Domain, bool> g = remove ? new Func<Domain, bool>(d=>d.RemoveTags(tagNames)) : d=>d.SetOrAddTags(tags);

            // ToDictionary throws an ArgumentException if two domains look up to equal DomainName
            // keys, and that exception isn't caught in this method.
            var results = domains.ToDictionary(LookupDomainName, g);
            var aSuccessMessage = remove ? "Removed tags from " : "Added tags to ";
            var aFailureMessage = remove ? "Failed to remove tags from " : "Failed to add tags to ";

            foreach(var r in results)
            {
                // Prints lines such as "Added tags to " followed by the domain name.
                Console.WriteLine((r.Value ? aSuccessMessage : aFailureMessage) + r.Key);
            }
        }

        private DomainName LookupDomainName(Domain domain)
        {
            // Maps a domain back to its name through its address, for use as the result key.
            return _domainsManager.Lookup(domain.Address);
        }

        #endregion
    }

}
