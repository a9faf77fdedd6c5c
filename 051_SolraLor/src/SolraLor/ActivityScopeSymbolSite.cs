/*
 * Prints every global tag in the registry as a console table for the LIST command, or a one-line
 * notice when the registry is empty. The command object exposed by the property wraps the handler,
 * and the handler reads the registry's tag array once each time it runs.
 */
using System;
namespace SolraLor
{
    using PRIRORA.CmdInterp;

    using PRIRORA.CmdInterp.OutputFormatting;

    using PRIRORA.SolraLor.Tagging;

    /// <summary>
    /// Implementation of the 'LIST' (tags) command.
    /// </summary>
    internal sealed class ActivityScopeSymbolSite
    {
        #region Public methods.

        internal ActivityScopeSymbolSite(GlobalTagsRegistry globalTagsRegistry)
        {
            _globalTagsRegistry = globalTagsRegistry;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public CmdBase ChangeMemory => new Cmd
        (
            "LIST",
            "Lists global tags.",
            HandleListCommand
        );

        #endregion

        #region Private methods.

        private void HandleListCommand()
        {
            GlobalTag[] tags = _globalTagsRegistry.AllTags;

            // An empty registry prints a notice instead of an empty table, and no count line
            // appears.
            if (tags.Length == 0)
            {
                Console.WriteLine("No global tags.");
                return;
            }

            Console.WriteLine($"Number of global tags: {tags.Length}");

            Console.WriteLine(_tabulator.Tabulate(tags, false));
        }

        #endregion

        #region Private data members.

        private readonly GlobalTagsRegistry _globalTagsRegistry;

        /// <summary>
        /// Static, so all instances share one column layout; the top-level flag is shown through
        /// the check-mark conversion rather than as a raw boolean.
        /// </summary>
        private static readonly Tabulator<GlobalTag> _tabulator = new Tabulator<GlobalTag>
        (
            new ColumnDefinition<GlobalTag>("name", it => it.Name),
            new ColumnDefinition<GlobalTag>("uid", it => it.Uid),
            new ColumnDefinition<GlobalTag>("top-level", it => it.IsTopLevel.ToCheckMarkString())
        );

        #endregion
    }
}
