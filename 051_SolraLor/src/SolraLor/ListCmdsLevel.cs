/*
 * Provides the LIST command, which prints the registry's logical device domains, optionally
 * filtered by a comma-separated list of tag keys. Keys are trimmed and looked up in the global
 * tags registry. Unknown keys are dropped, and the names of the remaining tags are passed to
 * HasTags for each device. An empty result prints a single "No logical devices found." line.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class ListCmdsLevel
    {
        // NOTE: Field names are used as switch names in the CMD tree.
        private const string tags = "topLevelTags";

        private readonly LogicalDevicesRegistry logicsRegistry;
        private readonly GlobalTagsRegistry tagsManager;

        internal ListCmdsLevel(LogicalDevicesRegistry logicsRegistry, GlobalTagsRegistry tagsManager)
        {
            this.logicsRegistry = logicsRegistry;
            this.tagsManager = tagsManager;
        }

        public CmdBase AddCmd
        {
            get
            {
                return new Cmd(
                    "LIST",
                    "Lists logical devices."
                   , ShowCmd
                   , new OptionalArgument(
                        tags
                        , "Any metadata tags by which to filter results (comma separated)."));
            }
        }

        private void ShowCmd(UserArgumentValues userArgs)
        {
            // Materialised to an array so that filtering and the emptiness check both work on one
            // fixed list.
            var logicals = logicsRegistry.AllLogicalDeviceDomains.ToArray();

            // If the user supplied any topLevelTags to filter logicals by, do so now.
            string tagKeysDelim;
            if (userArgs.GetValueForArgument(tags, out tagKeysDelim))
            {
                var props = new ExtractedProperties();
                // Example: " alpha, bogus" yields the keys "alpha" and "bogus". If GetTag returns
                // null for "bogus", only the alpha tag's name remains. If every key is unknown,
                // HasTags receives an empty array.
                props.tags =
                    tagKeysDelim.Split(',')
                                .Select(key => key.Trim())
                                .Select(tagsManager.GetTag)
                                .WhereNotNull()
                                .Select(t => t.Name)
                                .ToArray();

                var isMatch = new System.Func<Slot, bool>(
                    d => d.HasTags(props.tags));

                logicals = logicals.Where(isMatch).ToArray();
            }

            if (logicals.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
                return;
            }

            foreach (var d in logicals)
            {
                // Each device is printed through its ToString.
                Console.WriteLine(d);
            }
        }

        private struct ExtractedProperties
        {
            public string[] tags;
        }
    }
}
