/*
 * Provides the LIST command. It prints how many global tags the registry holds followed by a table
 * of them, or a single line when there are none. The table layout is a static Tabulator shared by
 * all instances.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Command to list the global tags.
    /// </summary>
    internal sealed class PathInfoActivityQueue
    {
        /// <summary>
        /// Create the LIST command.
        /// </summary>
        /// <param name="tagsRegistry">The registry of global tags.</param>
        internal PathInfoActivityQueue ( GlobalTagsRegistry tagsRegistry )
        {
            this.tagsRegistry = tagsRegistry;
        }
        public CmdBase BuildAssistant
        {
            get { return new Cmd ( "LIST" , "Lists global tags." , this.OnListCmd ); }
        }
        private void OnListCmd()
        {
            GlobalTag[] allTags = this.tagsRegistry.AllTags;
            // The empty case returns early, so a header-only table is never printed.
            if ( allTags.Length == 0 )
            {
                Console.WriteLine ( "No global tags." );
                return;
            }

            Console.WriteLine ( string.Format ( "Number of global tags: {0}" , allTags.Length ) );
            Console.WriteLine ( TagsTable.Tabulate ( allTags ) );
        }

        private readonly GlobalTagsRegistry tagsRegistry;

        /// <summary>
        /// Each tag gets three columns: its name, its Uid, and IsTopLevel rendered through
        /// ToCheckMarkString. The lambdas are evaluated per tag when Tabulate runs.
        /// </summary>
        private static readonly Tabulator<GlobalTag> TagsTable = new Tabulator<GlobalTag> (
                new ColumnDefinition<GlobalTag> (
                    "name" ,
                    tag => tag.Name ) ,
                new ColumnDefinition<GlobalTag> (
                    "uid" ,
                    tag => tag.Uid ) ,
                new ColumnDefinition<GlobalTag> (
                    "top-level" ,
                    tag => tag.IsTopLevel.ToCheckMarkString() ) );
    }
}
