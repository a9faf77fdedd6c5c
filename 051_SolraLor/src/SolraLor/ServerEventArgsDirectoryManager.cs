using System;

using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Commands for working with global tags after they have been created
    /// </summary>
    internal sealed class ServerEventArgsDirectoryManager
    {
        /// <summary>
        /// Tabulator to format lists of tags
        /// </summary>
        private static readonly Tabulator<GlobalTag> TagTabulator =
            new Tabulator<GlobalTag>(
                new ColumnDefinition<GlobalTag>("name", tag => tag.Name),
                new ColumnDefinition<GlobalTag>("uid", tag => tag.Uid),
                new ColumnDefinition<GlobalTag>("top-level", tag => tag.IsTopLevel.ToCheckMarkString()));

        private readonly GlobalTagsRegistry tagsRegistry;

        internal ServerEventArgsDirectoryManager(GlobalTagsRegistry tagsRegistry)
        {
            this.tagsRegistry = tagsRegistry;
        }

        /// <summary>
        /// Gets the command which lists existing global tags.
        /// </summary>
        public CmdBase ConnectToolbox
        {
            get
            {
                return new Cmd("LIST", "Lists global tags.", ListTags);
            }
        }

        private void ListTags()
        {
            GlobalTag[] tags = tagsRegistry.AllTags;
            // An empty registry prints a message instead of an empty table.
            if (tags.Length == 0)
            {
                Console.WriteLine("No global tags.");
                return;
            }

            Console.WriteLine(string.Format("Number of global tags: {0}", tags.Length));
            // The second argument is passed as false; its effect is defined by Tabulator.
            Console.WriteLine(TagTabulator.Tabulate(tags, false));
        }
    }
}
