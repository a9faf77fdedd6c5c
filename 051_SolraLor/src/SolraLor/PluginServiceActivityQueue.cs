/*
 * Provides the TAG command, which adds known global tags to a set of domains, or removes them when
 * the 'r' switch is given. OnTagCmd resolves the comma separated tag names through the
 * GlobalTagsRegistry and the comma separated domain names through the DomainsManager using the
 * PublishDeployment extension. It stops with a message if either list comes out empty. Otherwise
 * it applies the chosen change to every domain and prints one success or failure line per domain.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Command to add tags to or remove tags from domains.
    /// </summary>
    internal sealed class PluginServiceActivityQueue
    {
        /// <summary>
        /// Create the TAG command.
        /// </summary>
        /// <param name="tagsRegistry">The registry of global tags.</param>
        /// <param name="domainsManager">The domains manager.</param>
        internal PluginServiceActivityQueue ( GlobalTagsRegistry tagsRegistry , DomainsManager domainsManager )
        {
            this.tagsRegistry = tagsRegistry;
            this.domainsManager = domainsManager;
        }
        public CmdBase JoinCommand
        {
            get
            {
                return new Cmd ( "TAG" , "Tags one or more domains." , this.OnTagCmd , new MandatoryArgument ( TagNamesArgument , "Names of existing tags to be added to or removed from domains (comma separated)." ) , new MandatoryArgument ( DomainNamesArgument , "Full domain names of domains to be tagged/untagged." ) , new SwitchArgument ( 'r' , RemoveArgument , "Indicates that the tags should be removed from the domains rather than be added to them." ) );
            }
        }
        private void OnTagCmd ( UserArgumentValues args )
        {
            string tagStr;
            if ( !args.GetValueForArgument ( TagNamesArgument , out tagStr ) )
                return;

            // Names are trimmed, and unknown ones are dropped without a message. For "red, blue
            // ,nope" with only red and blue registered, tags holds two entries.
            ITag[] tags = (
                from str in tagStr.Split ( ',' )
                select str.Trim()
                into name select this.tagsRegistry.GetTag ( name )
                into tag
                where tag != null
                select tag ).ToArray();

            if ( tags.Length == 0 )
            {
                Console.WriteLine ( "No known global tags specified in " + tagStr + "." );
                return;
            }

            string domainsStr;
            if ( !args.GetValueForArgument ( DomainNamesArgument , out domainsStr ) )
                return;

            // Distinct drops repeats of the same domain before they are modified or used as
            // dictionary keys.
            Domain[] domains = domainsStr
                .PublishDeployment ( this.domainsManager )
                .Distinct()
                .ToArray();
            if ( domains.Length == 0 )
            {
                Console.WriteLine ( "No valid domains specified in " + domainsStr + "." );
                return;
            }

            string[] tagNames = tags
                .Select ( tag => tag.Name )
                .ToArray();

            bool remove = args.ArgumentIsPresent ( RemoveArgument );

            // Removal works by tag name, while addition works with the ITag objects themselves.
            // The bool each call returns decides between the success and failure message.
            Func<Domain , bool> modifyFunc = remove
                ? ( Func<Domain , bool> ) (domain
                                           =>
                                                   domain.RemoveTags ( tagNames ))
                : domain
                        =>
                                domain.SetOrAddTags ( tags );

            // ToDictionary runs modifyFunc on every domain immediately, so all changes are made
            // before any result is printed. The key is whatever Lookup returns for the domain's
            // address, and that key is what gets printed.
            var theOperations = domains.ToDictionary (
                domain => this.domainsManager.Lookup ( domain.Address ) ,
                modifyFunc );

            string successMsg = ( remove ? "Removed tags from " : "Added tags to " );
            string failureMsg = ( remove ? "Failed to remove tags from " : "Failed to add tags to " );
            foreach ( var operationResult in theOperations )
                Console.WriteLine ( ( operationResult.Value ? successMsg : failureMsg ) + operationResult.Key );
        }

        private const string TagNamesArgument = "tagNames";
        private const string DomainNamesArgument = "domainNames";
        private const string RemoveArgument = "remove";
        private readonly GlobalTagsRegistry tagsRegistry;
        private readonly DomainsManager domainsManager;
    }
}
