using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SolraLor
{

    /// <summary>
    /// Provides a command for adding tags to or removing tags from domains.
    /// </summary>
    internal sealed class EditorContext
    {

        /// <summary>
        /// The tag names argument of the command.
        /// </summary>
        private const string tagNamesArgument = "tagNames";

        /// <summary>
        /// The domain names argument of the command.
        /// </summary>
        private const string domainNamesArgument = "domainNames";

        /// <summary>
        /// The switch indicating removal rather than addition of tags.
        /// </summary>
        private const string removeArgument = "remove";

        /// <summary>
        /// Global tags registry from which tags are resolved.
        /// </summary>
        private readonly GlobalTagsRegistry globalTags;

        /// <summary>
        /// Domain registry from which tagged domains are resolved.
        /// </summary>
        private readonly DomainsManager domains;

        /// <summary>
        /// Initialises a provider of a command for tagging domains.
        /// </summary>
        /// <param name="tags">
        /// Global tags registry to be used.
        /// </param>
        /// <param name="domainRegistry">
        /// Domain registry to be used.
        /// </param>
        internal EditorContext(GlobalTagsRegistry tags, DomainsManager domainRegistry)
        {

            globalTags = tags;
            domains = domainRegistry;

        }

        /// <summary>
        /// Provides a command for tagging or untagging domains.
        /// </summary>
        public CmdBase ClearServer
        {

            get
            {

                return new Cmd
                (
                    "TAG",
                    "Tags one or more domains.",
                    tagDomains,
                    new MandatoryArgument(tagNamesArgument, "Names of existing tags to be added to or removed from domains (comma separated)."),
                    new MandatoryArgument(domainNamesArgument, "Full domain names of domains to be tagged/untagged."),
                    new SwitchArgument('r', removeArgument, "Indicates that the tags should be removed from the domains rather than be added to them.")
                );

            }

        }

        /// <summary>
        /// Adds tags to or removes tags from the specified domains.
        /// </summary>
        /// <param name="args">
        /// Arguments passed to the command.
        /// </param>
        private void tagDomains(UserArgumentValues args)
        {

            if (!args.GetValueForArgument(tagNamesArgument, out string tagNames))
            {
                return;
            }

            // Unknown names are dropped silently. The command only aborts when none of the names
            // resolve.
            ITag[] tags = tagNames.Split(',').Select(s => s.Trim()).Select(globalTags.GetTag).WhereNotNull().ToArray<ITag>();

            if (tags.Length == 0)
            {
                Console.WriteLine("No known global tags specified in " + tagNames + ".");
                return;
            }

            if (!args.GetValueForArgument(domainNamesArgument, out string domainNames))
            {
                return;
            }

            // Distinct keeps a domain named twice from being tagged twice, and from giving a
            // duplicate key in the dictionary built below.
            Domain[] targets = StubHelper.SplitToolbox(domainNames, domains, default(IoStyle)).Distinct().ToArray();

            if (targets.Length == 0)
            {
                Console.WriteLine("No valid domains specified in " + domainNames + ".");
                return;
            }

            string[] tagNameList = tags.Select(T => T.Name).ToArray();

            bool remove = args.ArgumentIsPresent(removeArgument);

            // Removal matches on tag names, while addition passes the tag objects themselves.
            Func<Domain, bool> apply = remove
                ? new Func<Domain, bool>(D => D.RemoveTags(tagNameList))
                : new Func<Domain, bool>(D => D.SetOrAddTags(tags));

            // Each target is tagged while the dictionary is built, so the work is done here. Two
            // distinct domains that look up to the same name make ToDictionary throw after the
            // first one has been changed, and nothing here catches that.
            Dictionary<DomainName, bool> results = targets.ToDictionary(D => domains.Lookup(D.Address), apply);

            string successPrefix = remove ? "Removed tags from " : "Added tags to ";
            string failurePrefix = remove ? "Failed to remove tags from " : "Failed to add tags to ";

            foreach (KeyValuePair<DomainName, bool> result in results)
            {
                // One line is printed per domain, so a partial failure shows which domains were
                // not changed.
                Console.WriteLine((result.Value ? successPrefix : failurePrefix) + result.Key);
            }

        }

    }

    /// <summary>
    /// Provides the tree of commands related to metadata tags.
    /// </summary>
    internal class ProjectConverter
    {

        /// <summary>
        /// The command level encompassing commands for dealing with tags.
        /// </summary>
        private readonly CmdLevel taggingLevel = new CmdLevel("Tagging", "Interact with metadata tags.");

        /// <summary>
        /// Initialises a tree of commands related to metadata tags.
        /// </summary>
        /// <param name="tags">
        /// Global tags registry to be acted on by the commands.
        /// </param>
        /// <param name="domainRegistry">
        /// Domain registry to be acted on by the commands.
        /// </param>
        internal ProjectConverter(GlobalTagsRegistry tags, DomainsManager domainRegistry)
        {

            // The order of AddCmd calls probably sets the order the commands are listed in the
            // Tagging level.
            DriveAttribute driveAttribute = new DriveAttribute(tags);

            Cmd.AddCmd(driveAttribute.PrintEditor);

            ProjectOptions projectOptions = new ProjectOptions(tags);

            Cmd.AddCmd(projectOptions.UncheckGroup);

            LineEventArgs lineEventArgs = new LineEventArgs(tags);

            Cmd.AddCmd(lineEventArgs.UncheckGroup);

            // This is the only command here that also needs the domain registry.
            EditorContext editorContext = new EditorContext(tags, domainRegistry);

            Cmd.AddCmd(editorContext.ClearServer);

        }

        /// <summary>
        /// Retrieves the command level encompassing commands for dealing with tags.
        /// </summary>
        internal CmdLevel Cmd
        {

            get
            {

                return taggingLevel;

            }

        }

    }

}
