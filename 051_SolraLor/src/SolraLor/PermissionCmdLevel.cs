/*
 * Builds the Permission command level and registers its ADD, REMove and SHOW commands, each of
 * which gets the same domains and permissions managers.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
	internal class PermissionCmdLevel 
	{
		/// <summary>
		/// The field is initialised before the constructor body runs, so the Cmd property used
		/// there already returns this level.
		/// </summary>
		private readonly CmdLevel cmdLevel = new CmdLevel ("Permission" , "Add, remove and interrogate I/O Net permissions") ;

		internal PermissionCmdLevel (DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			AddPermissionCommand addCmd = new AddPermissionCommand (domainsManager, permissionsManager) ;
			Cmd.AddCmd (addCmd.Command) ;

			RemovePermissionCommand removeCmd = new RemovePermissionCommand (domainsManager, permissionsManager) ;
			Cmd.AddCmd (removeCmd.Command) ;

			ShowPermissionsCommand showCmd = new ShowPermissionsCommand (domainsManager, permissionsManager) ;
			Cmd.AddCmd (showCmd.Command) ;
		}

		internal CmdLevel Cmd {
			get {
				return cmdLevel ;
			}
		}
	}
}
