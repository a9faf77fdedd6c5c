/*
 * Builds the console command LIST, which prints how many global tags the registry holds followed
 * by a table of their names, ids and top-level flags.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Allows listing of global tags.
    /// </summary>
    internal sealed class ListTagsCommand
    {
        #region Private Fields
        private readonly GlobalTagsRegistry registry;
        /// <summary>
        /// One Tabulator is shared by every instance; it defines three columns, the last showing
        /// IsTopLevel as a check-mark string.
        /// </summary>
        private static readonly Tabulator<GlobalTag> TagTable = new Tabulator<GlobalTag>(new ColumnDefinition<GlobalTag>("name", d => d.Name), 
                                                                                              new ColumnDefinition<GlobalTag>("uid", d => d.Uid),
                                                                                              new ColumnDefinition<GlobalTag>("top-level", d => d.IsTopLevel.ToCheckMarkString()));
        #endregion

        internal ListTagsCommand(GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("LIST",
                               "Lists global tags.",
                               Execute);
            }
        }

        /// <summary>
        /// Execute takes no arguments, matching the Cmd built without argument definitions.
        /// </summary>
        private void Execute()
        {
            var tags = registry.AllTags;
            // An empty registry prints a message instead of an empty table.
            if(tags.Length == 0)
            {
                System.Console.WriteLine("No global tags.");
                return;
            }
            System.Console.WriteLine(string.Format("Number of global tags: {0}", tags.Length));
            System.Console.WriteLine(TagTable.Tabulate(tags));
        }
    }
}
