/*
 * Defines the LIST command, which prints every logical device slot in the registry, optionally
 * narrowed to slots that carry given tags. Tag names from the argument are resolved through the
 * GlobalTagsRegistry before filtering. Each remaining slot is printed on one line with its name,
 * address and tag names.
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
    internal sealed class ListLogicalsCmd
    {
        /// <summary>
        /// Optional argument; when it is absent, every slot is listed.
        /// </summary>
        private const string TopLevelTagsArg = "topLevelTags";
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly GlobalTagsRegistry globalTagsRegistry;

        internal ListLogicalsCmd(LogicalDevicesRegistry logicalDevicesRegistry, GlobalTagsRegistry globalTagsRegistry)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.globalTagsRegistry = globalTagsRegistry;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd(cmd: "LIST",
                               description: "Lists logical devices.",
                               cmdArgsDelegate: Execute,
                               arguments: new Argument[]
                               {
                                    new OptionalArgument(argumentName: TopLevelTagsArg,
                                                         description: "Any metadata tags by which to filter results (comma separated).",
                                                         formatArgs: Array.Empty<object>())
                               });
            }
        }

        /// <summary>
        /// For tag filtering, the list is split on commas and trimmed. Names the GlobalTagsRegistry
        /// cannot resolve are dropped by WhereNotNull, and each tag that is found contributes the
        /// registry's own Name, so ' red , blue' filters on the stored names of red and blue.
        /// </summary>
        private void Execute(UserArgumentValues args)
        {
            //Resolve initial set
            Slot[] slots = logicalDevicesRegistry.AllLogicalDeviceDomains.ToArray();

            //Resolve by tags?
            if (args.GetValueForArgument(argumentName: TopLevelTagsArg,
                                         value: out string tagList))
            {
                //Resolve names
                string[] tagNames = tagList.Split(',')
                                           .Select(tag => tag.Trim())
                                           .Select(globalTagsRegistry.GetTag)
                                           .WhereNotNull()
                                           .Select(tag => tag.Name)
                                           .ToArray();

                //Filter
                slots = slots.Where(slot => slot.HasTags(tagNames))
                             .ToArray();
            }

            //Ok?
            if (slots.Length == 0)
            {
                // Covers both an empty registry and a tag filter that matched no slot.
                Console.WriteLine("No logical devices found.");

                return;
            }

            //List logical devices
            foreach (Slot slot in slots)
            {
                // Each line ends with the slot's tags, for example "Mixer" [address] Tags: red,
                // blue, or Tags: None. when the slot has no tags.
                StringBuilder tagsText = new StringBuilder("Tags: ");

                if (slot.Tags.Any())
                {
                    //Append names
                    bool first = true;

                    foreach (ITag tag in slot.Tags)
                    {
                        // The first flag puts a comma separator before every name except the
                        // first.
                        tagsText.Append(first ? tag.Name : ", " + tag.Name);

                        first = false;
                    }
                }
                else
                {
                    tagsText.Append("None.");
                }

                Console.WriteLine(value: $"\"{slot.Name}\" [{slot.Address}] {tagsText}");
            }
        }
    }
}
