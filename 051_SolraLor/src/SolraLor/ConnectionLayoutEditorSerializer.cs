/*
 * Builds the LIST console command, which prints every logical device domain from the registry with
 * its address and tags, optionally restricted to devices carrying given tags. Requested tag names
 * are resolved through the global tags registry before filtering, so unknown names are dropped and
 * known ones are compared by their registered names.
 */
namespace SolraLor
{
    using System;
    using System.Linq;
    using System.Text;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Logicals;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Provides a list command.
    /// </summary>
    internal sealed class ConnectionLayoutEditorSerializer
    {
        private const string TopLevelTagsArgument = "topLevelTags";

        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly GlobalTagsRegistry globalTagsRegistry;

        internal ConnectionLayoutEditorSerializer(LogicalDevicesRegistry logicalDevicesRegistry, GlobalTagsRegistry globalTagsRegistry)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.globalTagsRegistry = globalTagsRegistry;
        }

        public CmdBase UncheckStream => new Cmd(
            "LIST",
            "Lists logical devices.",
            this.ListLogicalDevices,
            new OptionalArgument(ConnectionLayoutEditorSerializer.TopLevelTagsArgument, "Any metadata tags by which to filter results (comma separated)."));

        private void ListLogicalDevices(UserArgumentValues arguments)
        {
            // Materialised to an array so the filter below can replace it and the empty check can
            // use Length.
            var logicalDevices = this.logicalDevicesRegistry
                .AllLogicalDeviceDomains
                .ToArray();

            if (arguments.GetValueForArgument(
                ConnectionLayoutEditorSerializer.TopLevelTagsArgument,
                out string tagNames))
            {
                var globalTagsRegistry = this.globalTagsRegistry;

                // Example: " alpha , bogus" becomes ["alpha"] when bogus is unknown to the
                // registry, because each piece is trimmed, looked up, null results are discarded
                // and the registered tag name is kept.
                string[] filterTags = tagNames
                    .Split(',')
                    .Select(tagName => tagName.Trim())
                    .Select(globalTagsRegistry.GetTag)
                    .WhereNotNull()
                    .Select(tag => tag.Name)
                    .ToArray();

                logicalDevices = logicalDevices
                    .Where(slot => slot.HasTags(filterTags))
                    .ToArray();
            }

            if (logicalDevices.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
                return;
            }

            foreach (var item in logicalDevices)
            {
                var tagsText = new StringBuilder("Tags: ");

                if (item.Tags.Any())
                {
                    // The first tag is written bare and every later one gets a ", " prefix, giving
                    // for example "Tags: a, b"; a device with no tags prints "Tags: None.".
                    bool isFirst = true;

                    foreach (var tag in item.Tags)
                    {
                        tagsText.Append(isFirst ? tag.Name ?? "" : $", {tag.Name}");
                        isFirst = false;
                    }
                }
                else
                {
                    tagsText.Append("None.");
                }

                // The verbatim string's doubled quotes print the name inside quotes, followed by
                // the address in brackets and the tag text.
                Console.WriteLine($@"""{item.Name}"" [{item.Address}] {tagsText.ToString()}");
            }
        }
    }
}
