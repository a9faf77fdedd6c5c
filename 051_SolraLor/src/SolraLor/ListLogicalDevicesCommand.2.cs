/*
 * Implements the LIST console command, which prints every logical device known to the logicals
 * registry, optionally narrowed to those carrying given metadata tags. The tag text is first
 * looked up in the global tags registry, so the filter uses the names of registered tags rather
 * than the raw user input.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Logicals;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// List the logical devices.
    /// </summary>
    [Export(typeof(LogicalsCommand))]
    internal sealed class ListLogicalDevicesCommand : LogicalsCommand
    {
        private const string TagsArgument = "topLevelTags";

        /// <summary>
        /// The logicals registry.
        /// </summary>
        private readonly LogicalDevicesRegistry logicalsRegistry;

        /// <summary>
        /// The tags.
        /// </summary>
        private readonly GlobalTagsRegistry tagsRegistry;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListLogicalDevicesCommand" /> class.
        /// </summary>
        /// <param name="logicalsRegistry">The logicals registry.</param>
        /// <param name="tagsRegistry">The tags.</param>
        [ImportingConstructor]
        private ListLogicalDevicesCommand([Import] LogicalDevicesRegistry logicalsRegistry, [Import] GlobalTagsRegistry tagsRegistry)
        {
            this.logicalsRegistry = logicalsRegistry;
            this.tagsRegistry = tagsRegistry;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("LIST", "Lists logical devices.", Execute,
                               new OptionalArgument(TagsArgument, "Any metadata tags by which to filter results (comma separated)."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // The registry's sequence is copied into an array once, so it can be filtered and its
            // Length tested below.
            var logicals = logicalsRegistry.AllLogicalDeviceDomains.ToArray();

            string tagList;
            
            if (args.GetValueForArgument(TagsArgument, out tagList))
            {
                var tags = tagsRegistry;
                // For the input " red, blue ,nosuch" the pieces are trimmed to red, blue and
                // nosuch. Any piece for which GetTag returns null is dropped by WhereNotNull,
                // leaving only the names of tags that were found.
                var tagNames = tagList.Split(',').Select(t => t.Trim()).Select(tags.GetTag).WhereNotNull().Select(t => t.Name).ToArray();

                logicals = logicals.Where(l => l.HasTags(tagNames)).ToArray();
            }

            // This branch is reached both when the registry is empty and when no device passes the
            // tag filter.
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
