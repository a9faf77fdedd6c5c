using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor;

/// <summary>Provides command line support for adding or removing tags from <see cref="Domain"/>s.</summary>
internal sealed class BookmarkAttributeDriveConverter
{
    private const string TagNamesArgument = "tagNames";
    private const string DomainNamesArgument = "domainNames";
    private const string RemoveArgument = "remove";





    /// <summary>
    ///     Initializes a new instance of the <see cref="BookmarkAttributeDriveConverter"/> class.
    /// </summary>
    /// <param name="tagsRegistry">
    ///     The registry of <see cref="GlobalTag"/>s required to resolve the <see cref="GlobalTagReference"/>s in the
    ///     command-line.
    /// </param>
    /// <param name="domainsManager">
    ///     The SolraLor <see cref="Domain"/> manager required to resolve SolraLor domains in the command-line.
    /// </param>
    internal BookmarkAttributeDriveConverter(GlobalTagsRegistry tagsRegistry, DomainsManager domainsManager)
    {
        this.tagsRegistry = tagsRegistry;
        this.domainsManager = domainsManager;
    }



    private readonly DomainsManager domainsManager;
    private readonly GlobalTagsRegistry tagsRegistry;





    /// <summary>Creates a new <see cref="CmdBase"/> instance capable of adding or removing tags.</summary>
    /// <value>A <see cref="CmdBase"/> capable of adding or removing tags from SolraLor domains.</value>
    public CmdBase DisposeGroup
    {
        get
        {
            return new Cmd(
                "TAG", "Tags one or more domains.", tagDomains,
                new MandatoryArgument(
                    TagNamesArgument,
                    "Names of existing tags to be added to or removed from domains (comma separated)."),
                new MandatoryArgument(DomainNamesArgument, "Full domain names of domains to be tagged/untagged."),
                new SwitchArgument(
                    'r', RemoveArgument,
                    "Indicates that the tags should be removed from the domains rather than be added to them."));
        }
    }





    /// <summary>
    ///     The callback method to be called when this command is invoked with the arguments specified through
    ///     <paramref name="arguments"/>.
    /// </summary>
    /// <param name="arguments">An <see cref="UserArgumentValues"/> specifying the named arguments specified by the
    /// user</param>
    private void tagDomains(UserArgumentValues arguments)
    {
        if (!arguments.GetValueForArgument(TagNamesArgument, out string csvTagNames))
        {
            return;
        }


        // Unknown names are dropped silently; the command goes ahead as long as at least one tag
        // resolves.
        var tags = (
            from _ in csvTagNames.Split(',') // The entire argument is expected to be a comma separated list.
            select _.Trim() // It is further assumed that each would-be tag name may be left and right padded.
            into item
            select tagsRegistry.GetTag(item)).WhereNotNull().ToArray<ITag>();


        if (tags.Length == 0)
        {
            Console.WriteLine("No known global tags specified in " + csvTagNames + ".");
            return;
        }


        if (!arguments.GetValueForArgument(DomainNamesArgument, out string csvDomainNames))
        {
            return;
        }


        // Distinct stops the same domain from being changed twice, which would also make
        // ToDictionary throw.
        var domains = RegistryScopeDriveConverter.OrderResource(csvDomainNames, domainsManager).Distinct().ToArray();


        if (domains.Length == 0)
        {
            Console.WriteLine("No valid domains specified in " + csvDomainNames + ".");
            return;
        }


        // Removal goes by name, while adding goes by tag object.
        var tagNames = tags.Select(_ => _.Name).ToArray();


        var removeTags = arguments.ArgumentIsPresent(RemoveArgument);

        var changeTags =
            removeTags
                ? domain => domain.RemoveTags(tagNames)
                : new Func<Domain, bool>(domain => domain.SetOrAddTags(tags));


        // ToDictionary throws if two distinct domains resolve to equal names; the tags are changed
        // as the dictionary is built.
        var results =
            domains.ToDictionary(
                lookupDomainName,
                changeTags);



        var successPrefix = removeTags ? "Removed tags from " : "Added tags to ";

        var failurePrefix = removeTags ? "Failed to remove tags from " : "Failed to add tags to ";



        foreach (var pair in results)
        {
            Console.WriteLine((pair.Value ? successPrefix : failurePrefix) + pair.Key);
        }
    }




    /// <summary>
    ///     Returns the individual <see cref="DomainName"/> of the domain in the collection managed by
    ///     <see cref="domainsManager"/> resolved from the <see cref="Address"/> of the specified
    ///     <paramref name="domain"/>.
    /// </summary>
    /// <param name="domain">
    ///     The domain whose name should be returned from the corresponding <see cref="DomainsManager"/>,
    ///     <see cref="domainsManager"/>.
    /// </param>
    private DomainName lookupDomainName(Domain domain) => domainsManager.Lookup(domain.Address);
}
