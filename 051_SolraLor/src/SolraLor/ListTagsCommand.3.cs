/*
 * Provides the LIST tagging command, which prints the global tags held by the imported
 * GlobalTagsRegistry. It shows a count followed by a table of name, uid and a top-level check
 * mark, or a single line when there are no tags.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Diagnostics.Tagging;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    [Export(typeof(TaggingCommand))]
    internal sealed class ListTagsCommand : TaggingCommand
    {
        private readonly GlobalTagsRegistry tagsRegistry;

        [ImportingConstructor]
        private ListTagsCommand(GlobalTagsRegistry tagsRegistry)
        {
            this.tagsRegistry = tagsRegistry;
        }

        /// <summary>
        /// One static tabulator is shared by every instance. Its columns read Name, Uid and
        /// IsTopLevel from each GlobalTag when a table is produced.
        /// </summary>
        private static readonly Tabulator<GlobalTag> tagsTabulator = new Tabulator<GlobalTag>(new ColumnDefinition<GlobalTag>("name", tag => tag.Name),
                                                                                     new ColumnDefinition<GlobalTag>("uid", tag => tag.Uid),
                                                                                     new ColumnDefinition<GlobalTag>("top-level", tag => tag.IsTopLevel.ToCheckMarkString()));

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("LIST", "Lists global tags.", ListTags);
            }
        }

        private void ListTags()
        {
            // AllTags is read once, so the count and the table come from the same array.
            var tags = tagsRegistry.AllTags;
            // An empty registry prints a message instead of an empty table.
            if (tags.Length == 0)
                Console.WriteLine("No global tags.");
            else
            {
                Console.WriteLine("Number of global tags: {0}", tags.Length);
                Console.WriteLine(tagsTabulator.Tabulate(tags, false));
            }
        }
    }
}
