/*
 * Implements the LIST command, which prints every registered logical device, optionally narrowed
 * to those carrying given metadata tags. The handler copies the registry's slots into an array and
 * applies a TagFilter when tag names are supplied. It then writes one line per remaining slot with
 * its name, address and tags.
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
    internal sealed class DeviceTypePluginEventArgs
    {
        private const string TopLevelTagsArgument = "topLevelTags";

        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly GlobalTagsRegistry globalTagsRegistry;

        internal DeviceTypePluginEventArgs(LogicalDevicesRegistry devicesRegistry, GlobalTagsRegistry tagsRegistry)
        {
            logicalDevicesRegistry = devicesRegistry;
            globalTagsRegistry = tagsRegistry;
        }

        public CmdBase PublishQueue =>
        new Cmd
        (
            "LIST",
            "Lists logical devices.",
            ListLogicalDevices,
            new OptionalArgument(TopLevelTagsArgument, "Any metadata tags by which to filter results (comma separated).")
        );

        private void ListLogicalDevices(UserArgumentValues values)
        {
            Slot[] slots = logicalDevicesRegistry.AllLogicalDeviceDomains.ToArray();

            if (values.GetValueForArgument(TopLevelTagsArgument, out string value))
            {
                var tagFilter = new TagFilter();
                GlobalTagsRegistry tagsRegistry = globalTagsRegistry;
                // Each comma-separated name is trimmed and looked up in the global registry, and
                // names with no tag there are dropped. For example, " a, zzz " with only a known
                // becomes ["a"], using the stored tag's Name.
                tagFilter.TagNames = value.Split(',').Select(name => name.Trim()).Select(new Func<string, GlobalTag?>(tagsRegistry.GetTag)).WhereNotNull().Select(tag => tag.Name).ToArray();
                slots = slots.Where(new Func<Slot, bool>(tagFilter.Matches)).ToArray();
            }

            // Printed both when the registry is empty and when the filter removed every slot.
            if (slots.Length == 0)
            {
                Console.WriteLine("No logical devices found.");

                return;
            }

            foreach (Slot slot in slots)
            {
                var stringBuilder = new StringBuilder("Tags: ");

                if (slot.Tags.Any())
                {
                    bool first = true;

                    // Only the first tag is written without a separator, so tags a and b give
                    // "Tags: a, b". A null name after the first yields only the separator, since
                    // string concatenation treats null as empty.
                    foreach (ITag item in slot.Tags)
                    {
                        StringBuilder builder = stringBuilder;
                        string text;

                        if (!first)
                        {
                            text = ", " + item.Name;
                        } else
                        {
                            text = item.Name ?? "";
                        }

                        builder.Append(text);
                        first = false;
                    }
                } else
                {
                    stringBuilder.Append("None.");
                }

                Console.WriteLine(string.Format("\"{0}\" [{1}] {2}", slot.Name, slot.Address, stringBuilder.ToString()));
            }
        }

        /// <summary>
        /// Holds the resolved tag names so that Matches can be passed to Where as a slot predicate.
        /// </summary>
        private sealed class TagFilter
        {
            public string[]? TagNames;

            internal bool Matches(Slot slot)
            {
                return slot.HasTags(TagNames);
            }
        }
    }
}
