/*
 * Assembles the "Permission" command level from the ADD, REMOVE and SHOW command classes. Each one
 * receives the same domains and permissions managers, so all three act on shared state. The caller
 * takes the finished level from the Cmd property.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Permissions;

    /// <summary>
    /// Implements the 'PERMISSION' command subtree.
    /// </summary>
    internal class AssistantHelperSymbolSite
    {
        #region Public methods.

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domains">Parent domains manager.</param>
        /// <param name="permissionsManager">Parent permissions manager.</param>
        internal AssistantHelperSymbolSite(DomainsManager domains, PermissionsManager permissionsManager)
        {
            // The level's field initializer has already run before this constructor body, so Cmd
            // is non-null when subcommands are added. They are added in ADD, REMOVE, SHOW order.
            var addCommand = new FormEventArgsSymbolSite(domains, permissionsManager);

            Cmd.AddCmd(addCommand.ChangeMemory);

            var removeCommand = new StubServiceSymbolSite(domains, permissionsManager);

            Cmd.AddCmd(removeCommand.ChangeMemory);

            var showCommand = new PluginTreeSymbolSite(domains, permissionsManager);

            Cmd.AddCmd(showCommand.ChangeMemory);
        }

        #endregion

        #region Public properties.

        /// <summary>
        /// Gets the command tree for permission commands.
        /// </summary>
        internal CmdLevel Cmd => _permissionCommand;

        #endregion

        #region Private data members.

        /// <summary>
        /// Created once per instance, and Cmd returns this same object on every read. The
        /// subcommand classes differ: their command properties build a new command each time they
        /// are read.
        /// </summary>
        private readonly CmdLevel _permissionCommand = new CmdLevel("Permission",
                                          "Add, remove and interrogate I/O Net permissions"
        );

        #endregion
    }
}
