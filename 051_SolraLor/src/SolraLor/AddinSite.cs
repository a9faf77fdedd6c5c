/*
 * Adds global tags to, or removes them from, a set of domains through the 'TAG' command.
 * TagDomains reads the comma-separated tag names and keeps only those the GlobalTagsRegistry
 * knows. It then resolves the domain names and removes duplicates. A TagAction carries the chosen
 * tags, and the tag names, into delegates that run once per domain. Each domain's success or
 * failure is printed under the name DomainsManager gives back for its address.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor 
{
	/// <summary>
	/// Command tree for 'TAG' command
	/// </summary>
	internal sealed class AddinSite
	{
		/// <summary>
		/// These constants are used both to declare the arguments and to read them back, which
		/// keeps the two in step.
		/// </summary>
		private const string TagNamesArgument = "tagNames";
		private const string DomainNamesArgument = "domainNames";
		private const string RemoveArgument = "remove";

		private readonly GlobalTagsRegistry tagsRegistry;
		private readonly DomainsManager domainsManager;

		internal AddinSite(GlobalTagsRegistry tagsRegistry, DomainsManager domainsManager)
		{
			this.tagsRegistry = tagsRegistry;
			this.domainsManager = domainsManager;
		}

		public CmdBase BatchBuildServer
		{
			get
			{
				return new Cmd("TAG", 
					  "Tags one or more domains.",
					  TagDomains, 
					  new MandatoryArgument(TagNamesArgument, "Names of existing tags to be added to or removed from domains (comma separated)."),
					  new MandatoryArgument(DomainNamesArgument, "Full domain names of domains to be tagged/untagged."),
					  new SwitchArgument('r', RemoveArgument,
						"Indicates that the tags should be removed from the domains rather than be added to them."));
			}
		}

		private void TagDomains(UserArgumentValues args)
		{
			// TagAction holds the state that the per-domain delegates need. The owner gives
			// LookupName access to this instance's DomainsManager.
			TagAction tagAction = new TagAction();
			tagAction.owner = this;

			string tagNamesString;

			if (!args.GetValueForArgument(TagNamesArgument, out tagNamesString))
				return;

			// Names are trimmed and unknown tags are dropped. For example, "red, blue,zz" with no
			// tag zz gives the tags red and blue. Only when none are known does the command stop.
			tagAction.tags = tagNamesString.Split(',').Select(name => name.Trim())
				.Select(tagsRegistry.GetTag).WhereNotNull().ToArray();

			if (tagAction.tags.Length == 0)
			{
				Console.WriteLine("No known global tags specified in " + tagNamesString + ".");
				return;
			}

			string domainNamesString;

			if (!args.GetValueForArgument(DomainNamesArgument, out domainNamesString))
				return;

			// Distinct keeps any domain from being tagged twice when it is named more than once.
			Domain[] domains = TemplateInvoker.RemoveMenuItem(domainNamesString, domainsManager)
				.Distinct().ToArray();

			if (domains.Length == 0)
			{
				Console.WriteLine("No valid domains specified in " + domainNamesString + ".");
				return;
			}

			// Removal works by tag name, while adding works by ITag object, so both forms are
			// prepared before the action is chosen.
			tagAction.tagNames = tagAction.tags.Select(tag => tag.Name).ToArray();

			bool remove = args.ArgumentIsPresent(RemoveArgument);

			// The cast gives the conditional expression a delegate type, because two method groups
			// alone have no common type.
			Func<Domain, bool> action = remove ? (Func<Domain, bool>)tagAction.RemoveTags : tagAction.AddTags;
			// ToDictionary calls the action as its value selector for each domain. The tags are
			// therefore changed here, as the dictionary is built. Each result is keyed by the name
			// looked up from the domain's address.
			Dictionary<DomainName, bool> resultFiles = domains.ToDictionary(tagAction.LookupName, action);

			string domainsWith  = remove ? "Removed tags from " : "Added tags to ";
			string domainsWithout = remove ? "Failed to remove tags from " : "Failed to add tags to ";

			foreach (KeyValuePair<DomainName, bool> result in resultFiles)
				Console.WriteLine((result.Value ? domainsWith : domainsWithout) + result.Key);
		}

		/// <summary>
		/// Provides behaviour for the 'TAG' command
		/// </summary>
		private sealed class TagAction
		{
			public string[] tagNames;
			public ITag[] tags;
			public AddinSite owner;

			public TagAction()
			{
			}

			public bool RemoveTags(Domain domain)
			{
				return domain.RemoveTags(tagNames);
			}

			public bool AddTags(Domain domain)
			{
				return domain.SetOrAddTags(tags);
			}

			/// <summary>
			/// Maps a domain back to its name through the owning AddinSite's DomainsManager, for
			/// use as the result key.
			/// </summary>
			public DomainName LookupName(Domain domain)
			{
				return owner.domainsManager.Lookup(domain.Address);
			}
		}
	}
}
