/*
 * Implements the TAG command of the tagging level, which adds existing global tags to a list of
 * domains or, with the r switch, removes them. Execute turns the comma-separated tag names into
 * tags from the registry and the domain names into distinct domains. It stops if either list ends
 * up empty. It then applies one operation to each domain and prints one success or failure line
 * per domain.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using System.Collections.Generic;

namespace SolraLor
{
	internal sealed class TagDomainsCommand 
	{
		private const string TagNamesArgument = "tagNames" ;
		private const string DomainNamesArgument = "domainNames" ;
		private const string RemoveArgument = "remove" ;

		private readonly GlobalTagsRegistry tagsRegistry;

		private readonly DomainsManager domainsManager;

		internal TagDomainsCommand (GlobalTagsRegistry tagsRegistry, DomainsManager domainsManager)
		{
			this.tagsRegistry = tagsRegistry ;
			this.domainsManager = domainsManager ;
		}

		public CmdBase Command {
			get {
				return new Cmd (
					"TAG" , 
					"Tags one or more domains." +
					""  , 
					Execute ,
					new MandatoryArgument (TagDomainsCommand.TagNamesArgument , "Names of existing tags to be added to or removed from domains (comma separated).") , 
					new MandatoryArgument (TagDomainsCommand.DomainNamesArgument , "Full domain names of domains to be tagged/untagged.") ,
					new SwitchArgument ('r' , TagDomainsCommand.RemoveArgument , "Indicates that the tags should be removed from the domains rather than be added to them.")
				) ;
			}
		}

		private void Execute (UserArgumentValues arguments) 
		{
			string tagNames ;
			if (!arguments.GetValueForArgument (TagDomainsCommand.TagNamesArgument , out tagNames)) return ; 

			// Unknown names are dropped. For example, "red, blue,nope" is split and trimmed to
			// red, blue and nope, and if the registry has no nope, only red and blue remain.
			ITag[] tags = tagNames
				.Split (',')
				.Select (name => name.Trim ())
				.Select (tagsRegistry.GetTag)
				.WhereNotNull ()
				.ToArray () ;

			if (tags.Length == 0) {
				Console.WriteLine("No known global tags specified in " + tagNames + ".") ;
				return ;
			}

			string domainNames ;
			if (!arguments.GetValueForArgument (TagDomainsCommand.DomainNamesArgument , out domainNames)) return ;

			// Distinct keeps each domain once, so a domain named twice is operated on only once.
			Domain[] domains = domainNames
				.ListDomain(this.domainsManager)
				.Distinct ()
				.ToArray () ;

			if (domains.Length == 0) {
				Console.WriteLine("No valid domains specified in " + domainNames + ".") ;
				return ;
			}

			// Removal works by tag name, while adding passes the tag objects themselves.
			string[] tagList = tags.Select (tag => tag.Name).ToArray () ;

			bool remove = arguments.ArgumentIsPresent (TagDomainsCommand.RemoveArgument) ;
			Func<Domain,bool> operationChooser ;
			if (remove) {
				operationChooser = delegate(Domain domain) {
					return domain.RemoveTags (tagList) ;
				} ;
			}
			else {
				operationChooser = delegate(Domain domain) {
					return domain.SetOrAddTags (tags) ;
				} ;
			}

			// Building the dictionary calls operationChooser once per domain, so the tags actually
			// change here. Each result is stored under the name that Lookup gives for the domain's
			// address.
			Dictionary<DomainName,bool> operation = domains.ToDictionary (
				delegate (Domain domain) {
					return this.domainsManager.Lookup(domain.Address) ;
				} ,
				operationChooser
			) ;

			string successText = (remove ? "Removed tags from " : "Added tags to ") ;
			string failureText = (remove ? "Failed to remove tags from " : "Failed to add tags to ") ;

			// Prints one line per domain: the success or failure text followed by the domain name.
			foreach (KeyValuePair<DomainName,bool> kvp in operation) {
				Console.WriteLine ((kvp.Value ? successText : failureText) + kvp.Key) ;
			}
		}
	}
}
