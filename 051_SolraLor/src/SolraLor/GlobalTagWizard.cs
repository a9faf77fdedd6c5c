/*
 * Provides the LIST command, which prints how many global tags exist and then a table of each
 * tag's name, uid and top-level flag.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal sealed class GlobalTagWizard
    {
        private readonly GlobalTagsRegistry m_tagsManager;

        internal GlobalTagWizard(GlobalTagsRegistry tagsManager)
        {
            m_tagsManager = tagsManager;
        }

        /// <summary>
        /// The column layout holds no per-instance state, so one static tabulator is shared by
        /// every instance.
        /// </summary>
        private static readonly Tabulator<GlobalTag> sm_tagTabulator = new Tabulator<GlobalTag>(
            new ColumnDefinition<GlobalTag>("name", t => t.Name),
            new ColumnDefinition<GlobalTag>("uid", t => t.Uid),
            new ColumnDefinition<GlobalTag>("top-level", t => t.IsTopLevel.ToCheckMarkString()));

        public CmdBase LIST_CMD
        {
            get { return new Cmd("LIST", "Lists global tags.", List); }
        }

        private void List()
        {
            var allTags = m_tagsManager.AllTags;

            // An empty registry prints a message instead of an empty table.
            if (allTags.Length == 0)
            {
                Console.WriteLine("No global tags.");
                return;
            }

            Console.WriteLine($"Number of global tags: {allTags.Length}");
            Console.WriteLine(sm_tagTabulator.Tabulate(allTags, false));
        }
    }
}
