/*
 * LIST command for the tagging level. It reads every tag from the GlobalTagsRegistry and prints
 * the count followed by a table of name, uid and top-level marker. When there are no tags, it
 * prints a short notice instead.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Diagnostics.Tagging;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    [Export(typeof(TaggingCommand))]
    internal sealed class ListTagsCommand : TaggingCommand
    {
        private readonly GlobalTagsRegistry registry;

        [ImportingConstructor]
        private ListTagsCommand(GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        /// <summary>
        /// A static table layout shared by all instances. Each column maps a GlobalTag to its cell
        /// text, and IsTopLevel is rendered through ToCheckMarkString.
        /// </summary>
        private static readonly Tabulator<GlobalTag> TagTable = new Tabulator<GlobalTag>(
            new ColumnDefinition<GlobalTag>("name", tag => tag.Name),
            new ColumnDefinition<GlobalTag>("uid", tag => tag.Uid),
            new ColumnDefinition<GlobalTag>("top-level", tag => tag.IsTopLevel.ToCheckMarkString()));

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "LIST",
                    "Lists global tags.",
                    Execute);
            }
        }

        private void Execute()
        {
            var tags = registry.AllTags;
            // An empty registry prints only the notice, so Tabulate is never called with zero
            // rows.
            if (tags.Length == 0)
            {
                System.Console.WriteLine("No global tags.");
                return;
            }
            // The count line comes before the table, so the number is printed even though the
            // table follows on its own.
            System.Console.WriteLine("Number of global tags: {0}", tags.Length);
            System.Console.WriteLine(TagTable.Tabulate(tags, false));
        }
    }
}
