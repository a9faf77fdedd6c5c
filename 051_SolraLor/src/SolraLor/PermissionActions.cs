/*
 * Collects the add, remove and show permission commands under a "Permission" command level. Each
 * command object is built with the same domains and permissions managers, and the command it
 * exposes is added to that level.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal class PermissionActions
    {
        private readonly CmdLevel m_cmdLevel = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

        internal PermissionActions(DomainsManager domainsManager, PermissionsManager permManager)
        {
            // Add
            var addPermissionCommand = new AddPermissionCommand(domainsManager, permManager);
            Cmd.AddCmd(addPermissionCommand.ADD_CMD);

            // Remove
            var removePermissionCommand = new RemovePermissionCommand(domainsManager, permManager);
            Cmd.AddCmd(removePermissionCommand.DELETE_CMD);

            // Query
            var showPermissionsCommand = new ShowPermissionsCommand(domainsManager, permManager);
            Cmd.AddCmd(showPermissionsCommand.SHOW_CMD);
        }

        internal CmdLevel Cmd
        {
            get { return m_cmdLevel; }
        }
    }
}
