/*
 * Provides the LIST command for logical devices. OnList takes a snapshot of every logical device
 * domain in the LogicalDevicesRegistry. If tag names are given, it keeps only the devices whose
 * HasTags accepts those names. It then prints each remaining device, or a single line saying none
 * were found.
 */
namespace SolraLor
{
    using System;
    using System.Linq;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.UtilsLib;

    internal sealed class LineEditor
    {
        private const string GlobalIdsOptionKey = "topLevelTags";
        private readonly LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly GlobalTagsRegistry globalTagsRegistry;

        internal LineEditor(LogicalDevicesRegistry logicalDevicesRegistry, GlobalTagsRegistry globalTagsRegistry)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.globalTagsRegistry = globalTagsRegistry;
        }

        public CmdBase List
        {
            get
            {
                return new Cmd(
                    "LIST",
                    "Lists logical devices.",
                    this.OnList,
                    new OptionalArgument(
                        GlobalIdsOptionKey,
                        "Any metadata tags by which to filter results (comma separated)."));
            }
        }

        private void OnList(UserArgumentValues userArgs)
        {
            // ToArray takes the list once, so the filtering, the Length check and the printing all
            // work on the same snapshot.
            var logicals = this.logicalDevicesRegistry.AllLogicalDeviceDomains.ToArray();

            string topLevelTagNames;
            if (userArgs.GetValueForArgument(GlobalIdsOptionKey, out topLevelTagNames))
            {
                // Names are trimmed and resolved through the GlobalTagsRegistry, and unknown ones
                // are dropped. With "hot, nope", for example, only hot is used as a filter when
                // nope is not registered.
                var tags = topLevelTagNames.Split(',')
                    .Select(n => n.Trim())
                    .Select(n => this.globalTagsRegistry.GetTag(n))
                    .WhereNotNull()
                    .Select(t => t.Name)
                    .ToArray();

                logicals = logicals.Where(l => l.HasTags(tags)).ToArray();
            }

            if (logicals.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
                return;
            }

            foreach (var logical in logicals)
            {
                Console.WriteLine(logical);
            }
        }
    }
}
