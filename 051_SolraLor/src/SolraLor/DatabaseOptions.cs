using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;

namespace SolraLor 
{
	/// <summary>
	/// This class represents the 'PERMISSIONS' command and all its subcommands
	/// </summary>
	internal class DatabaseOptions
	{
			readonly CmdLevel cmdLevel = new CmdLevel("Permission", 
				                                     "Add, remove and interrogate I/O Net permissions");

			/// <summary>
			/// Registers ADD, REMOVE and SHOW on the permission level in that order.
			/// </summary>
			internal DatabaseOptions(DomainsManager domainsManager, PermissionsManager permissionsManager)
			{
				ActivityEventArgs entry = new ActivityEventArgs(domainsManager, permissionsManager);
				Cmd.AddCmd(entry.GenerateAspect);
				ConnectionProvider registrar = new ConnectionProvider(domainsManager, permissionsManager);
				Cmd.AddCmd(registrar.GenerateAspect);
				PageLayout writer = new PageLayout(domainsManager, permissionsManager);
				Cmd.AddCmd(writer.GenerateAspect);
			}
		/// <summary>
		/// The contained command (tree) level
		/// </summary>
		/// <value>The command (tree) level.</value>
		internal CmdLevel Cmd 
		{
			get 
			{
				return cmdLevel;
			}
		}
	}
}
