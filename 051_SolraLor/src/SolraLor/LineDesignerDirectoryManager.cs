/*
 * Provides the LIST command, which prints every logical device with its address and tags. The
 * output can be narrowed to devices carrying given tags. Tag names typed by the user are trimmed
 * and resolved through the global tags registry before filtering. The result is one line per
 * device, or a single message when nothing matches.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using System;
using System.Linq;
using System.Text;

namespace SolraLor {
    internal sealed class LineDesignerDirectoryManager {
        const string TagsArg = "topLevelTags";
        readonly LogicalDevicesRegistry logicalsRegistry;
        readonly GlobalTagsRegistry tagsRegistry;


        internal LineDesignerDirectoryManager(LogicalDevicesRegistry logicalsRegistry, GlobalTagsRegistry tagsRegistry) {
            this.logicalsRegistry = logicalsRegistry;
            this.tagsRegistry = tagsRegistry;
        }

        public CmdBase SortStore => new Cmd("LIST", "Lists logical devices.", List,
        new OptionalArgument(TagsArg, "Any metadata tags by which to filter results (comma separated).")
        );

        /// <summary>
        /// Holds the resolved tag names so that Matches can be passed as a method group to Where; a
        /// device passes when slot.HasTags returns true for the stored names.
        /// </summary>
        class TagsFilter {
            public string[] tags;

            internal bool Matches(PRIRORA.SolraLor.Domains.Slot slot) => slot.HasTags(this.tags);
        }

        void List(UserArgumentValues args) {
            var matching = logicalsRegistry.AllLogicalDeviceDomains.ToArray();
            if (args.GetValueForArgument(TagsArg, out string _tags)) {
                var capture = new TagsFilter();
                // Names for which GetTag yields null are dropped without any message, so " red ,
                // nosuch" looks up "red" and "nosuch" and filters only on whatever resolves. Each
                // resolved tag contributes its registry Name, not the typed text.
                capture.tags = _tags
                    .Split(',')
                    .Select(t => t.Trim())
                    .Select(tagsRegistry.GetTag)
                    .WhereNotNull()
                    .Select(t => t.Name)
                    .ToArray();
                matching = matching.Where(capture.Matches)
                    .ToArray();
            }
            // Also reached when a tag filter leaves no devices, not only when the registry is
            // empty.
            if (matching.Length == 0) {
                Console.WriteLine("No logical devices found.");
                return;
            }
            foreach (var ld in matching) {
                var tags = new StringBuilder("Tags: ");
                if (ld.Tags.Any()) {
                    // first suppresses the leading separator, so a device with tags a and b prints
                    // "Tags: a, b".
                    var first = true;
                    foreach (var t in ld.Tags) {
                        tags.Append(first ? t.Name : ", " + t.Name);
                        first = false;
                    }
                }
                else {
                    tags.Append("None.");
                }
                Console.WriteLine($"\"{ld.Name}\" [{ld.Address}] {tags.ToString()}");
            }
        }
    }
}
