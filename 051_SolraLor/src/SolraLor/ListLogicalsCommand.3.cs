/*
 * Implements the logical LIST command. It prints every registered logical device slot, optionally
 * narrowed to the slots carrying given metadata tags.
 */
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Logicals;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace SolraLor
{
    [Export(typeof(LogicalsCommand))]
    internal sealed class ListLogicalsCommand : LogicalsCommand
    {
        const string TagsArgument = "topLevelTags";

        readonly LogicalDevicesRegistry registry;
        readonly GlobalTagsRegistry tagsRegistry;

        [ImportingConstructor]
        private ListLogicalsCommand([Import] LogicalDevicesRegistry registry,
                           [Import] GlobalTagsRegistry tagsRegistry)
        {
            this.registry = registry;
            this.tagsRegistry = tagsRegistry;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("LIST",
                               "Lists logical devices.",
                               Execute,
                               new OptionalArgument(TagsArgument,
                                                    "Any metadata tags by which to filter results (comma separated)."));
            }
        }

        void Execute(UserArgumentValues args)
        {
            // The slots are copied into an array so that the optional filter and the emptiness
            // check both work on one fixed set.
            Slot[] logicalDomains = registry.AllLogicalDeviceDomains
                                           .ToArray();

            string tags;
            if (args.GetValueForArgument(TagsArgument, out tags))
            {
                // Each comma-separated entry is trimmed and looked up in the global tag registry.
                // Unknown tags are dropped, and the registry's own tag name is kept, so " red
                // ,blue" becomes the names of the red and blue tags when both exist.
                string[] tagArgs = tags.Split(',')
                                   .Select(tag => tag.Trim())
                                   .Select(tagsRegistry.GetTag)
                                   .WhereNotNull()
                                   .Select(tag => tag.Name)
                                   .ToArray();

                logicalDomains = logicalDomains.Where(slot => slot.HasTags(tagArgs))
                                                .ToArray();
            }

            // There are zero slots here either when none are registered or when the tag filter
            // removes them all.
            if (logicalDomains.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
                return;
            }

            // Each slot is written using its own string form.
            foreach (Slot domain in logicalDomains)
                Console.WriteLine(domain);
        }
    }
}
