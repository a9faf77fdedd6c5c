/*
 * Implements the tagging LIST command, exported through MEF with the GlobalTagsRegistry injected.
 * It takes no arguments, reads the registry's AllTags array, and prints either a "no tags" line or
 * the count followed by a table of name, uid and top-level mark.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Diagnostics.Tagging;
using PRIRORA.SolraLor.Tagging;

namespace PRIRORA.SolraLor
{
    [Export(typeof(TaggingCommand))]
    internal sealed class ListTagsCommand : TaggingCommand
    {
        private readonly GlobalTagsRegistry _registry;

        [ImportingConstructor]
        private ListTagsCommand(GlobalTagsRegistry registry)
        {
            _registry = registry;
        }

        /// <summary>
        /// The table layout is static, so one definition is shared by all instances; the top-level
        /// column shows a check-mark string built from IsTopLevel.
        /// </summary>
        private static readonly Tabulator<GlobalTag> TagTable = new Tabulator<GlobalTag>(
            new ColumnDefinition<GlobalTag>("name", t => t.Name),
            new ColumnDefinition<GlobalTag>("uid", t => t.Uid),
            new ColumnDefinition<GlobalTag>("top-level", t => t.IsTopLevel.ToCheckMarkString()));


        public override CmdBase Cmd => new Cmd("LIST", "Lists global tags.", Execute);

        private void Execute()
        {
            var all = _registry.AllTags;

            // An empty array ends the command before any table is printed.
            if(all.Length == 0)
            {
                Console.WriteLine("No global tags.");
                return;
            }

            Console.WriteLine("Number of global tags: {0}", all.Length);

            Console.WriteLine(TagTable.Tabulate(all, false));
        }
    }

}
