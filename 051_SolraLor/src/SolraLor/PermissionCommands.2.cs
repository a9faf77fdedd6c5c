/*
 * Groups the ADD, REMove and SHOW permission commands under one "Permission" command level. Each
 * command is built with the same domains manager and permissions manager, and its Cmd is added to
 * that level.
 */
using JetBrains.Annotations;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal class PermissionCommands
    {
        /// <summary>
        /// The level is created in the field initializer, which runs before the constructor body,
        /// so Cmd is already non-null when AddCmd is called.
        /// </summary>
        [NotNull] private readonly CmdLevel cmdLevel = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

        internal PermissionCommands([NotNull] DomainsManager domainsManager, [NotNull] PermissionsManager permissionsManager)
        {
            AddPermissionCommand addCommand = new AddPermissionCommand(domainsManager, permissionsManager);
            Cmd.AddCmd(addCommand.Command);

            RemovePermissionCommand removeCommand = new RemovePermissionCommand(domainsManager, permissionsManager);
            Cmd.AddCmd(removeCommand.Command);

            ShowPermissionsCommand showCommand = new ShowPermissionsCommand(domainsManager, permissionsManager);
            Cmd.AddCmd(showCommand.Command);
        }

        [NotNull]
        internal CmdLevel Cmd => cmdLevel;
    }
}
