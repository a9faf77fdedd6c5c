/*
 * Gathers the ADD, REMove and SHOW commands under a "Permission" command level. The constructor
 * creates each command object with the same domains and permissions managers and adds its Cmd to
 * that level, which callers reach through the Cmd property.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal class PermissionCommands
    {
        #region Fields

        /// <summary>
        /// The field initializer runs before the constructor body, so the level already exists when
        /// the constructor adds commands through Cmd.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

        #endregion

        internal PermissionCommands(DomainsManager domainsManager,
                           PermissionsManager permissionsManager)
        {
            var addPermissionCommand = new AddPermissionCommand(domainsManager, permissionsManager);
            // The level keeps only the Cmd, but its Execute delegate holds the command object,
            // which keeps that object alive.
            Cmd.AddCmd(addPermissionCommand.Command);

            var removePermissionCommand = new RemovePermissionCommand(domainsManager, permissionsManager);
            Cmd.AddCmd(removePermissionCommand.Command);

            var showPermissionsCommand = new ShowPermissionsCommand(domainsManager, permissionsManager);
            Cmd.AddCmd(showPermissionsCommand.Command);
        }

        /// <summary>
        /// A command line console instance for adding, removing and listing permissions.
        /// </summary>
        internal CmdLevel Cmd
        {
            get
            {
                return cmdLevel;
            }
        }
    }
}
