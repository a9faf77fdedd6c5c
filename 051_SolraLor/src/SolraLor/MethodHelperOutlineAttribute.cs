/*
 * Defines a "LIST" command that prints every logical device with its name, address and tags. An
 * optional comma-separated tag list narrows the output. Each tag name is trimmed and looked up in
 * the global tags registry, and names that resolve to null are dropped. Devices are kept only if
 * they have the remaining tags, checked by TagFilter through Slot.HasTags.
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
    internal sealed class MethodHelperOutlineAttribute
    {
        private const string TagsArgument = "topLevelTags";

        private readonly LogicalDevicesRegistry registry;
        private readonly GlobalTagsRegistry tagsRegistry;

        internal MethodHelperOutlineAttribute(LogicalDevicesRegistry registry, GlobalTagsRegistry tagsRegistry)
        {
            this.registry = registry;
            this.tagsRegistry = tagsRegistry;
        }

        public CmdBase AttachWindow =>
            new Cmd("LIST", "Lists logical devices.", ListLogicalDevices, new OptionalArgument(TagsArgument, "Any metadata tags by which to filter results (comma separated)."));

        private void ListLogicalDevices(UserArgumentValues arguments)
        {
            var devices = registry.AllLogicalDeviceDomains.ToArray();
            // The filter applies only when the optional argument has a value. Example: "a, b ,zz"
            // becomes "a", "b" and "zz". If "zz" is not in the registry, it is removed and the
            // filter uses the canonical names of a and b.
            if (arguments.GetValueForArgument(TagsArgument, out string level))
            {
                var filter = new TagFilter
                {
                    TagNames = level.Split(',')
                                         .Select(part => part.Trim())
                                         .Select(tagsRegistry.GetTag)
                                         .WhereNotNull()
                                         .Select(tag => tag.Name)
                                         .ToArray()
                };
                devices = devices.Where(filter.Matches).ToArray();
            }

            // This message covers both an empty registry and a filter that matches nothing.
            if (devices.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
                return;
            }

            foreach (var device in devices)
            {
                // Builds text such as "Tags: t1, t2", or "Tags: None." when the device has no
                // tags. The isFirst flag keeps a leading comma out of the list.
                var tags = new StringBuilder("Tags: ");
                if (device.Tags.Any())
                {
                    bool isFirst = true;
                    foreach (var tag in device.Tags)
                    {
                        tags.Append(isFirst ? tag.Name : ", " + tag.Name);
                        isFirst = false;
                    }
                }
                else
                    tags.Append("None.");
                // Example line: "Dev1" [address] Tags: None.
                Console.WriteLine($"\"{device.Name}\" [{device.Address}] {tags.ToString()}");
            }
        }

        /// <summary>
        /// Holds the resolved names so that Matches can be passed straight to Where as a method
        /// group.
        /// </summary>
        private sealed class TagFilter
        {
            public string[] TagNames;

            internal bool Matches(Slot slot)
            {
                return slot.HasTags(TagNames);
            }
        }
    }
}
