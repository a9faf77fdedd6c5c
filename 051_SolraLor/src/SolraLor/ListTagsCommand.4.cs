/*
 * Handles the LIST console command, which prints every global tag in the registry. It first prints
 * the tag count and then a table with name, uid and a top-level check mark for each tag. An empty
 * registry produces a one-line message instead.
 */
using JetBrains.Annotations;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Tagging;
using static System.Console;

namespace SolraLor
{
    internal sealed class ListTagsCommand
    {
        /// <summary>
        /// The table layout is static and shared by all instances. Each column reads one property
        /// of a tag whenever Tabulate runs.
        /// </summary>
        private static readonly Tabulator<GlobalTag> TagTable =
            new Tabulator<GlobalTag>(
                new ColumnDefinition<GlobalTag>("name", tag => tag.Name),
                new ColumnDefinition<GlobalTag>("uid", tag => tag.Uid),
                new ColumnDefinition<GlobalTag>("top-level",
                    tag => tag.IsTopLevel.ToCheckMarkString())
            );

        private readonly GlobalTagsRegistry tagsRegistry;

        internal ListTagsCommand(GlobalTagsRegistry tagsRegistry)
        {
            this.tagsRegistry = tagsRegistry;
        }

        [NotNull]
        public CmdBase Command => new Cmd("LIST", "Lists global tags.", Execute);

        private void Execute()
        {
            // AllTags is read once, so the count and the table are built from the same array.
            GlobalTag[] tags = tagsRegistry.AllTags;

            if (tags.Length == 0)
            {
                WriteLine("No global tags.");
                return;
            }

            WriteLine($"Number of global tags: {tags.Length}");
            WriteLine(TagTable.Tabulate(tags));
        }
    }
}
