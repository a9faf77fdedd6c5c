/*
 * Implements the LIST diagnostic command, which prints the logical device slots held by the
 * registry, optionally narrowed by tags. When tags are given, each comma separated entry is
 * trimmed and looked up in the global tag registry, and entries with no tag are dropped. The
 * registered names of the rest form a TagsFilter, whose Matches defers to the slot's HasTags. Each
 * remaining slot is printed through its string form.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Diagnostics.Logicals
{
    [Export(typeof(LogicalsCommand))]
    internal sealed class ListLogicalDevicesCommand : LogicalsCommand
    {
        private const string TopLevelTagsArgument = "topLevelTags";
        private readonly SolraLor.Logicals.LogicalDevicesRegistry logicalDevicesRegistry;
        private readonly SolraLor.Tagging.GlobalTagsRegistry globalTagsRegistry;

        [ImportingConstructor]
        private ListLogicalDevicesCommand (
            [Import] SolraLor.Logicals.LogicalDevicesRegistry logicalDevicesRegistry,
            [Import] SolraLor.Tagging.GlobalTagsRegistry globalTagsRegistry
            )
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.globalTagsRegistry = globalTagsRegistry;
        }
        
        public override CmdInterp.CmdBase Cmd
        {
            get
            {
                var name = "LIST";
                var description = "Lists logical devices.";
                var callback = new CmdInterp.CmdArgsDelegate(Execute);
                var arguments = new CmdInterp.Argument[]
                            {
                                  new CmdInterp.OptionalArgument (TopLevelTagsArgument,"Any metadata tags by which to filter results (comma separated)."),
                            };
                return new CmdInterp.Cmd(name, description, callback, arguments);
            }
        }

        private void Execute(CmdInterp.UserArgumentValues args)
        {
            // Copies the registry's slots into an array once, so the filter and the empty check
            // below work on a single snapshot.
            var domainSltsToList = this.logicalDevicesRegistry.AllLogicalDeviceDomains.ToArray();

            string topLevelTags;
            if (args.GetValueForArgument(TopLevelTagsArgument, out topLevelTags))
            {
                var tagRegistry = this.globalTagsRegistry;
                // For input " red, blue ,x", the entries become red, blue and x. If GetTag yields
                // null for x, it is left out, and the filter uses the names of the tags the
                // registry returns rather than the raw text.
                var filterer = new TagsFilter {
                    tags = topLevelTags.Split(',')
                                 .Select(TrimTag)
                                 .Select(tagRegistry.GetTag)
                                 .WhereNotNull()
                                 .Select(GetTagName)
                                 .ToArray()
                };

                domainSltsToList = domainSltsToList.Where(filterer.Matches).ToArray();
            }

            // Reached both when the registry holds no devices and when no slot passes the tag
            // filter.
            if (domainSltsToList.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
                return;
            }

            foreach (var sl in domainSltsToList)
            {
                Console.WriteLine(sl);
            }
        }

        private static string TrimTag (string tag)
        {
            return tag.Trim();
        }

        private static string GetTagName (SolraLor.Tagging.GlobalTag tag)
        {
            return tag.Name;
        }

        private sealed class TagsFilter
        {
            public string[] tags;

            public TagsFilter()
            {}

            public bool Matches (SolraLor.Domains.Slot slot)
            {
                return slot.HasTags(this.tags);
            }
        }
    }
}
