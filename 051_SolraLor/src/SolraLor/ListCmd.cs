/*
 * Exposes a LIST command that prints every logical device slot, optionally filtered by tags.
 * Requested names are first resolved through the global tags registry. Each remaining slot prints
 * its quoted name, its address and its tags.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using System;
using System.Linq;
using System.Text;

namespace SolraLor
{
	internal sealed class ListCmd
	{
		private const string TopLevelTagsArg = "topLevelTags";

		private readonly LogicalDevicesRegistry logicalDevicesRegistry;

		private readonly GlobalTagsRegistry globalTagsRegistry;

		internal ListCmd(LogicalDevicesRegistry logicalDevicesRegistry, GlobalTagsRegistry globalTagsRegistry)
		{
			this.logicalDevicesRegistry = logicalDevicesRegistry;
			this.globalTagsRegistry = globalTagsRegistry;
		}

		public CmdBase List => new Cmd("LIST", "Lists logical devices.", RunList, new Argument[1]
		{
			new OptionalArgument(TopLevelTagsArg, "Any metadata tags by which to filter results (comma separated).")
		});

		private void RunList(UserArgumentValues userArgsCollection)
		{
			Slot[] array = logicalDevicesRegistry.AllLogicalDeviceDomains.ToArray();
			string value;
			if (userArgsCollection.GetValueForArgument(TopLevelTagsArg, out value))
			{
				// Names are trimmed and looked up, and unknown names are dropped. The filter then
				// uses each found tag's own Name, so " red, nosuch" keeps only the registry's name
				// for red.
				string[] tagsArg = (from tag in (from tagName in value.Split(',')
						select tagName.Trim() into tagName
						select globalTagsRegistry.GetTag(tagName)).WhereNotNull()
					select tag.Name).ToArray();
				array = array.Where((Slot ld) => ld.HasTags(tagsArg)).ToArray();
			}
			if (array.Length == 0)
			{
				Console.WriteLine("No logical devices found.");
				return;
			}
			Slot[] array2 = array;
			// Each line reads like "pump" [address] Tags: a, b, or ends in Tags: None. for an
			// untagged slot.
			foreach (Slot ld2 in array2)
			{
				StringBuilder stringBuilder = new StringBuilder("Tags: ");
				if (ld2.Tags.Any())
				{
					bool flag = true;
					foreach (ITag tag2 in ld2.Tags)
					{
						// The flag adds the ", " separator before every tag except the first.
						stringBuilder.Append((!flag) ? (", " + tag2.Name) : tag2.Name);
						flag = false;
					}
				}
				else
				{
					stringBuilder.Append("None.");
				}
				Console.WriteLine($"\"{ld2.Name}\" [{ld2.Address}] {stringBuilder}");
			}
		}
	}
}
