/*
 * Builds the "Tagging" command level by creating the CREATE, DELETE, LIST and TAG command classes
 * over one shared global tags registry, then adding each one's command to the level. Only the TAG
 * class also receives the domains manager, which it uses to resolve and look up domains.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;

    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Tagging;

    /// <summary>
    ///     Allows addition, removal and similar management of global metadata tags via the user interface.
    /// </summary>
    internal class ConfigTreeSymbolSite
    {
        #region Public methods.

        internal ConfigTreeSymbolSite(
            GlobalTagsRegistry globalTagsRegistry,
            DomainsManager domains
        )
        {
            // Each subcommand class exposes its command through a differently named property, so
            // the property read here must match the class being used.
            var createCommand = new SymbolTypeSymbolSite(globalTagsRegistry);

            Cmd.AddCmd(createCommand.RebuildPath);

            var deleteCommand = new CommandCollectionSymbolSite(globalTagsRegistry);

            Cmd.AddCmd(deleteCommand.ChangeMemory);

            var listCommand = new ActivityScopeSymbolSite(globalTagsRegistry);

            Cmd.AddCmd(listCommand.ChangeMemory);

            var tagCommand = new ToolboxTableSymbolSite(globalTagsRegistry, domains);

            Cmd.AddCmd(tagCommand.DisposeFunction);
        }

        #endregion

        #region Public properties.

        /// <summary>
        ///     Gets the command tree for tagging commands.
        /// </summary>
        internal CmdLevel Cmd => _tagCmd;

        #endregion

        #region Private data members.

        private readonly CmdLevel _tagCmd = new CmdLevel
        (
            "Tagging", "Interact with metadata tags."
        );

        #endregion
    }
}
