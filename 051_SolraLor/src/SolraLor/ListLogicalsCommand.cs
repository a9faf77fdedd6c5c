/*
 * Lists logical devices on the console, optionally narrowed by a comma-separated set of tag names.
 * Run snapshots all logical device domains from the registry and filters them when the optional
 * argument is present. It then prints one line per device with its name, address and tags. The
 * Command property builds a new Cmd each time it is read.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Labelling;
    using PRIRORA.SolraLor.Logicals;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;
    using System;
    using System.Linq;
    using System.Text;

    internal sealed class ListLogicalsCommand
    {
        private const string TagsArgName = "topLevelTags";
        private readonly LogicalDevicesRegistry logicalDevices;
        private readonly GlobalTagsRegistry tagsRegistry;

        internal ListLogicalsCommand(
            LogicalDevicesRegistry logicalDevices,
            GlobalTagsRegistry tagsRegistry)
        {
            this.logicalDevices = logicalDevices;
            this.tagsRegistry = tagsRegistry;
        }

        /// <summary>
        /// Gets the option command to bring to the UI.
        /// </summary>
        public CmdBase Command => new Cmd(
            "LIST",
            "Lists logical devices.",
            this.Run,
            new OptionalArgument(
                TagsArgName,
                "Any metadata tags by which to filter results (comma separated)."));

        /// <summary>
        /// Runs the referenced command.
        /// </summary>
        /// <param name="args">Arguments to pass to the command.</param>
        private void Run(UserArgumentValues args)
        {
            // Copied into an array so the optional filter can replace it and its Length can be
            // tested for the empty case.
            Slot[] Items = this.logicalDevices.AllLogicalDeviceDomains.ToArray();

            if (args.GetValueForArgument(
                TagsArgName,
                out string tagList))
            {
                GlobalTagsRegistry tags = this.tagsRegistry;
                // Each comma-separated entry is trimmed and looked up in the tags registry.
                // Entries with no matching tag become null and are dropped, and the remaining tags
                // contribute their registered Name. For example, ' red, blue ' is split into 'red'
                // and 'blue', and each is looked up.
                string[] tagNames = tagList.Split(',')
                    .Select(s => s.Trim())
                    .Select(n => tags.GetTag(n))
                    .WhereNotNull()
                    .Select(t => t.Name)
                    .ToArray();
                // Only devices for which HasTags accepts the resolved names survive the filter.
                Items = Items.Where(d => d.HasTags(tagNames)).ToArray();
            }

            // Reached both when the registry holds no devices and when the tag filter removes all
            // of them.
            if (Items.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
                return;
            }

            foreach (Slot Drive in Items)
            {
                StringBuilder tagString = new StringBuilder("Tags: ");
                if (Drive.Tags.Any())
                {
                    bool first = true;
                    foreach (ITag tag in Drive.Tags)
                    {
                        // ?? binds tighter than ?:, so the first tag is written as its name or an
                        // empty string, and each later tag as ', ' followed by its name; for tags
                        // A, B and C the text becomes 'Tags: A, B, C'.
                        tagString.Append(first ? tag.Name ?? "" : ", " + tag.Name);
                        first = false;
                    }
                }
                else
                {
                    // A device without tags shows 'Tags: None.'.
                    tagString.Append("None.");
                }

                // Each line has the form "name" [address] Tags: ..., built from the device's Name
                // and Address.
                Console.WriteLine(
                    $"\"{Drive.Name}\" [{Drive.Address}] {tagString.ToString()}");
            }
        }
    }
}
