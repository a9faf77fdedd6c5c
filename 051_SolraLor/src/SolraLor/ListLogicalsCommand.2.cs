/*
 * Provides a LIST console command that prints every registered logical device, optionally narrowed
 * to those matching a comma-separated set of tag names. Tag names are first resolved through the
 * global tags registry, and names that resolve to null are dropped before filtering. Each
 * remaining device is printed with its name, address and tags.
 */
using PRIRORA.UtilsLib;
using System;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal sealed class ListLogicalsCommand
    {
        private const string TopLevelTagsArg = "topLevelTags";

        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly GlobalTagsRegistry     globalTagsRegistry;

        internal ListLogicalsCommand(LogicalDevicesRegistry logicalDevicesRegistry, GlobalTagsRegistry globalTagsRegistry)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.globalTagsRegistry     = globalTagsRegistry;
        }

        public CmdBase ListCmd =>
            new Cmd("LIST",
                    "Lists logical devices.",
                    ListLogicals,
                    new OptionalArgument(TopLevelTagsArg, "Any metadata tags by which to filter results (comma separated)."));


        private void ListLogicals(UserArgumentValues args)
        {
            Slot[] logicals = logicalDevicesRegistry.AllLogicalDeviceDomains.ToArray();

            if(args.GetValueForArgument(TopLevelTagsArg, out string tagNames))
            {
                // For the input " a , b,zz", the names are trimmed to a, b and zz. If GetTag
                // returns null for zz, only the names of a and b are kept.
                var tags = tagNames
                          .Split(',')
                          .Select(t => t.Trim())
                          .Select(globalTagsRegistry.GetTag)
                          .WhereNotNull()
                          .Select(t => t.Name)
                          .ToArray();

                logicals = logicals.Where(l => l.HasTags(tags)).ToArray();
            }

            // This is reached both when nothing is registered and when the tag filter removed
            // every device.
            if(logicals.Length == 0)
            {
                Console.WriteLine("No logical devices found.");

                return;
            }


            foreach(Slot l in logicals)
            {
                var tags = new StringBuilder("Tags: ");

                if(l.Tags.Any())
                {
                    bool first = true;

                    foreach(ITag t in l.Tags)
                    {
                        tags.Append(first ? $"{t.Name}" : $", {t.Name}");
                        first = false;
                    }
                }
                else
                    tags.Append("None.");

                // Prints lines such as "pump" [address] Tags: a, b, or "Tags: None." for an
                // untagged device.
                Console.WriteLine($"\"{l.Name}\" [{l.Address}] {tags}");
            }
        }
    }
}
