namespace SolraLor
{
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SolraLor.Tagging;
	using PRIRORA.UtilsLib;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using static PRIRORA.NetworkTypes.RoutingAssignerArgs;

	/// <summary>
	/// Exposes commands for adding and removing tags to domains.
	/// </summary>
	internal sealed class TreeNodeOptionsDatabaseEditor
	{
		/// <summary>
		/// Create a new <see cref="TreeNodeOptionsDatabaseEditor"/> instance.
		/// </summary>
		/// <param name="globalTagsRegistry">The registry for global tags.</param>
		/// <param name="domainsManager">The domains manager.</param>
		internal TreeNodeOptionsDatabaseEditor(GlobalTagsRegistry globalTagsRegistry, DomainsManager domainsManager)
		{
			_globalTagsRegistry = globalTagsRegistry;
			_domainsManager = domainsManager;
		}

		#region Commands

		/// <summary>
		/// Obtain an object that can be added to a command level and exposes commands for adding
		/// and removing metadata tags to and from domains.
		/// </summary>
		public PRIRORA.CmdInterp.CmdBase JoinCondition
		{
			get
			{
				return new PRIRORA.CmdInterp.Cmd("TAG", "Tags one or more domains.", SortStream,
					new PRIRORA.CmdInterp.MandatoryArgument(TagNamesArgumentName, "Names of existing tags to be added to or removed from domains (comma separated)."),
					new PRIRORA.CmdInterp.MandatoryArgument(DomainNamesArgumentName, "Full domain names of domains to be tagged/untagged."),
					new PRIRORA.CmdInterp.SwitchArgument(RemoveSwitch, RemoveArgumentName, "Indicates that the tags should be removed from the domains rather than be added to them."));
			}
		}

		#endregion

		#region Command Delegates

		/// <summary>
		/// Tag domains with, or remove tags from domains.
		/// </summary>
		void SortStream(PRIRORA.CmdInterp.UserArgumentValues results)
		{
			string suppliedTagNames;
			if (!results.GetValueForArgument(TagNamesArgumentName, out suppliedTagNames))
				return;

			// Convert comma separated tag names into tag objects.

			ITag[] tags = suppliedTagNames.Split(',').Select((tagName) => _globalTagsRegistry.GetTag(tagName.Trim())).WhereNotNull().ToArray<ITag>();

			if (tags.Length == 0)
			{
				Console.WriteLine("No known global tags specified in " + suppliedTagNames + ".");
				return;
			}

			// Convert full domain names into domain objects.

			string domains;
			if (!results.GetValueForArgument(DomainNamesArgumentName, out domains))
				return;

			// Distinct is needed because ToDictionary below would throw on a repeated key if the
			// same domain were listed twice.
			Domain[] domainObjects = PartitionHelperDatabaseEditor.RegisterTreeNode(domains, _domainsManager, IoStyle.Null).Distinct().ToArray();
			if (domainObjects.Length == 0)
			{
				Console.WriteLine("No valid domains specified in " + domains + ".");
				return;
			}

			// Removal works by name and addition by tag object, so both forms are kept.
			string[] tagNames = tags.Select((tag) => tag.Name).ToArray();

			bool doRemove = results.ArgumentIsPresent(RemoveArgumentName);
			// User may wish to remove tags rather than to add them to the supplied domains.
			Func<Domain, bool> doAction = doRemove ? (d) => d.RemoveTags(tagNames) : (Func<Domain, bool>)((d) => d.SetOrAddTags(tags));

			// This is eager: the add or remove runs on every domain here, before any result is
			// printed. Two domains whose addresses look up to the same DomainName would throw a
			// duplicate key error, and nothing catches it.
			Dictionary<DomainName, bool> results2 = domainObjects.ToDictionary((domain) => _domainsManager.Lookup(domain.Address), doAction);
			string trueMsg = doRemove ? "Removed tags from " : "Added tags to ";
			string falseMsg = doRemove ? "Failed to remove tags from " : "Failed to add tags to ";
			foreach (var kvp in results2)
				Console.WriteLine((kvp.Value ? trueMsg : falseMsg) + kvp.Key);
		}

		#endregion

		#region Constants

		private const string TagNamesArgumentName = "tagNames";
		private const string DomainNamesArgumentName = "domainNames";
		private const char RemoveSwitch = 'r';
		private const string RemoveArgumentName = "remove";

		#endregion

		#region Instance State

		private readonly GlobalTagsRegistry _globalTagsRegistry;
		private readonly DomainsManager _domainsManager;

		#endregion
	}
}
