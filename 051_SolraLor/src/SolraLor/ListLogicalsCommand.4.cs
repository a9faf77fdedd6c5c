/*
 * Lists logical device domains on the console, optionally narrowed to those that carry given tags.
 * Tag names typed by the user are first resolved through the global tags registry, so names it
 * does not know are dropped rather than matched. Each device prints as its quoted name, its
 * address in brackets and its comma-separated tags.
 */
using System;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	sealed internal class ListLogicalsCommand
	{
		const string TopLevelTags = "topLevelTags";
		const string List = "LIST";

		readonly LogicalDevicesRegistry logicalDevicesRegistry;
		readonly GlobalTagsRegistry globalTagsRegistry;

		internal ListLogicalsCommand(LogicalDevicesRegistry logicalDevicesRegistry, GlobalTagsRegistry globalTagsRegistry)
		{
			this.logicalDevicesRegistry = logicalDevicesRegistry;
			this.globalTagsRegistry = globalTagsRegistry;
		}

		public CmdBase Command
		{
			get
			{
				return
					new Cmd(List, "Lists logical devices.", ListLogicals,
						new OptionalArgument(TopLevelTags,
							"Any metadata tags by which to filter results (comma separated)."));
			}
		}

		void ListLogicals(UserArgumentValues args)
		{
			Slot[] slots = logicalDevicesRegistry.AllLogicalDeviceDomains.ToArray();

			string topLevelTagsString;
			bool filter = args.GetValueForArgument(TopLevelTags, out topLevelTagsString);

			if (filter)
			{ 
				// If any top level tags given. Filter devices based on tags.
				string[] tagNames = topLevelTagsString.Split(',')
					.Select(s => s.Trim())
					.Select(globalTagsRegistry.GetTag)
					.WhereNotNull()
					.Select(globalTag => globalTag.Name)
					.ToArray();

				// Assign filtered list to slots.
				slots = slots.Where(slot => slot.HasTags(tagNames)).ToArray();
			}

			// Also reached when the tag filter leaves no slot.
			if (slots.Length == 0)
			{
				Console.WriteLine("No logical devices found.");
				return;
			}

			// List the logical devices.
			foreach (Slot slot in slots)
			{
				var sb = new StringBuilder("Tags: ");
				if (slot.Tags.Any())
				{
					// The flag keeps the separator off the first name, giving "Tags: a, b" rather
					// than "Tags: , a, b".
					bool first = true;
					foreach (var tag in slot.Tags)
					{
						sb.Append(first ? tag.Name : ", " + tag.Name);
						first = false;
					}
				}
				else
				{
					sb.Append("None.");
				}

				Console.WriteLine($"\"{slot.Name}\" [{slot.Address}] {sb}");
			}
		}
	}
}
