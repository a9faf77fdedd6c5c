/*
 * Defines the TAG console command, exported through MEF as a TaggingCommand, which adds tags to
 * domains or, with the r switch, removes them. TagDomains resolves tag names through the tag
 * registry and domain names through the domain manager, and applies one tag action to each
 * distinct domain. It then prints one success or failure line per domain, labelled with the name
 * the manager looks up for that domain's address.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Diagnostics.Tagging
{
	[Export(typeof(TaggingCommand))]
	sealed class TagDomainsCommand : TaggingCommand
	{
		const string tagNamesArgument = "tagNames";
		const string domainNamesArgument = "domainNames";
		const string removeSwitch = "remove";
		readonly GlobalTagsRegistry tagRegistry;
		readonly DomainsManager domainManager;

		[ImportingConstructor]
		private TagDomainsCommand([Import]GlobalTagsRegistry tagsRegistry, [Import]DomainsManager domainsManager)
		{
			tagRegistry = tagsRegistry;
			domainManager = domainsManager;
		}

		/// <summary>
		/// Builds a new Cmd on every read. TagDomains fetches values with these same argument
		/// constants, so renaming one side alone breaks the lookup.
		/// </summary>
		public override CmdBase Cmd
		{
			get
			{
				string cmdName = "TAG";
				string cmdDescription = "Tags one or more domains.";

				CmdArgsDelegate cmdArgsDelegate = TagDomains;

				var args = new Argument[3];

				args[0] = new MandatoryArgument(tagNamesArgument, "Names of existing tags to be added to or removed from domains (comma separated).");
				args[1] = new MandatoryArgument(domainNamesArgument, "Full domain names of domains to be tagged/untagged.");
				args[2] = new SwitchArgument('r', removeSwitch, "Indicates that the tags should be removed from the domains rather than be added to them.");

				return new Cmd(cmdName, cmdDescription, cmdArgsDelegate, args);
			}
		}

		private void TagDomains(UserArgumentValues values)
		{
			string tagNamesToUse;

			if (!values.GetValueForArgument(tagNamesArgument, out tagNamesToUse))
			{
				return;
			}

			// Splits on commas and trims each piece, so "a, b ,c" becomes a, b and c. The registry
			// lookups are then filtered with WhereNotNull.
			var tags = tagNamesToUse.Split(',').
				Select(name => name.Trim()).
				Select(tagRegistry.GetTag).
				WhereNotNull().
				ToArray<ITag>();

			if (tags.Length == 0)
			{
				Console.WriteLine("No known global tags specified in {0}.", tagNamesToUse);
				return;
			}

			string domainNamesToUse;

			if (!values.GetValueForArgument(domainNamesArgument, out domainNamesToUse))
			{
				return;
			}

			var domains = Extensions.ResolveDomains(domainNamesToUse, domainManager).Distinct().ToArray();
			
			if (domains.Length == 0)
			{
				Console.WriteLine("No valid domains specified in {0}.", domainNamesToUse);
				return;
			}

			var tagsToUse = tags.Select(tag => tag.Name).ToArray();
			bool removeTags = values.ArgumentIsPresent(removeSwitch);
			
			// Removal passes tag names while addition passes the tag objects. Either way, each
			// call's bool becomes that domain's success flag.
			Func<Domain, bool> action = removeTags ? (Func<Domain, bool>)(domainToBeTagged => domainToBeTagged.RemoveTags(tagsToUse)) : 
			                                         domainToBeTagged => domainToBeTagged.SetOrAddTags(tags);

			// Every tag change runs here, before any output line is printed.
			var domainTaggingResults = domains.ToDictionary(GetDomainName, action);
			
			var actionWord = removeTags ? "Removed tags from " : "Added tags to ";
			var failureActionWord = removeTags ? "Failed to remove tags from " : "Failed to add tags to ";

			foreach (var result in domainTaggingResults)
			{
				var message = result.Value ? actionWord : failureActionWord;
				
				Console.WriteLine(message + result.Key);
			}
		}

		private PRIRORA.SolraLor.DomainName GetDomainName(Domain d)
		{
			return domainManager.Lookup(d.Address);
		}
	}
}
