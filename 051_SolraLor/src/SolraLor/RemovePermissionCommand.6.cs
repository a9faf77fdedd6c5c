/*
 * Implements the REMove command of the permission level, which removes the permission linking a
 * client to a target. Both names are resolved through the domains manager, and the two addresses
 * are passed to the permissions manager. The message printed follows the returned Result, and any
 * exception is caught and printed.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
	/// <summary>
	/// The command that removes a permission.
	/// </summary>
	internal sealed class RemovePermissionCommand 
	{
		private readonly DomainsManager domainsManager ;
		private readonly PermissionsManager permissionsManager ;

		internal RemovePermissionCommand (DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			this.domainsManager = domainsManager ;
			this.permissionsManager = permissionsManager ;
		}

		internal CmdBase Command {
			get {
				return new Cmd ("REMove" , "Remove a permission from the database." , 
					Execute , 
					new MandatoryArgument ("appliesTo" , "Client to which the permission applies {0}" , "(numerical Host ID OR a name string)") , 
					new MandatoryArgument ("target" , "Domain targeted by the permission {0}" , "(dot-separated, numerical address OR domain name)")
				) ;
			}
		}

		private void Execute (UserArgumentValues arguments)
		{
			try {
				string client ;
				arguments.GetValueForArgument ("appliesTo" , out client) ;
				Address clientAddress = this.domainsManager.Resolve (new DomainName (client) , default(IoStyle)) ;

				// A client name that Resolve cannot match comes back fully masked and ends the
				// command before anything is removed.
				if (clientAddress.IsFullyMasked) {
					Console.WriteLine (string.Format ("Unable to resolve client '{0}'" , client)) ;
					return ;
				}

				string target ;
				arguments.GetValueForArgument ("target" , out target) ;
				// The target address goes to Deregister exactly as resolved, and the Result it
				// returns decides the message.
				Address targetAddress = this.domainsManager.Resolve (new DomainName (target) , default(IoStyle)) ;

				// Removal is keyed only on the client and target addresses; priority, level and
				// control play no part.
				Result result = permissionsManager.Deregister (clientAddress , targetAddress) ;
				if (result == Result.Success) {
					Console.WriteLine ("Removed permission OK") ;
				}
				else {
					Console.WriteLine (string.Format ("Failed to remove permission: {0}" , result)) ;
				}
			}
			catch (Exception exception) {
				Console.WriteLine ("Encountered an error removing permission: " + exception.Message) ;
			}
		}
	}
}
