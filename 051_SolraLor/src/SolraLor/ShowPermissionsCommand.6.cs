/*
 * Implements the SHOW command of the permission level, which prints permissions narrowed by
 * optional switches. Execute starts from all permissions held by the permissions manager. For each
 * switch the user gives, it replaces that sequence with a filtered one, so the filters apply in
 * turn: client, target, priority, then ownership level. A name that cannot be resolved or a value
 * that cannot be parsed prints a message and ends the command without listing anything.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SolraLor.Permissions;
using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.CoreComponentsImporter;

namespace SolraLor
{
	/// <summary>
	/// Permission Level: Show command.
	/// </summary>
	internal sealed class ShowPermissionsCommand 
	{
		private readonly DomainsManager domainsManager ;
		private readonly PermissionsManager permissionsManager ;

		internal ShowPermissionsCommand (DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			this.domainsManager = domainsManager ;
			this.permissionsManager = permissionsManager ;
		}

		internal CmdBase Command {
			get {
				return new Cmd ("SHOW" , "Show permissions." , 
					Execute , 
					new SwitchValueArgument ('c' , "appliesTo" , "Domain to which permissions apply {0}" , "(numerical Host ID OR a name string)") , 
					new SwitchValueArgument ('d' , "target" , "Domain targeted by the permissions {0}" , "(dot-separated, numerical address OR domain name)") , 
					new SwitchValueArgument ('p' , "priority" , "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)") ,
					new SwitchValueArgument ('l' , "level" , "Level of ownership of the client (Guest or Owner)")
				) ;
			}
		}

		private void Execute (UserArgumentValues arguments)
		{
			IEnumerable<Permission> permissions = permissionsManager.Permissions ;

			string client , target ;

			if (arguments.GetValueForArgument ("appliesTo" , out client)) {
				// The client is resolved through the net table with a fully masked fallback, not
				// through the domains manager used for the target. A name unknown to the table
				// therefore comes back fully masked.
				Address clientAddress = NetTableProvider.NetTable.Resolve (client , Address.FullyMasked) ;

				if (clientAddress.IsFullyMasked) {
					Console.WriteLine (" Unable to resolve domain '" + client + "'") ;
					return ;
				}

				// Keeps only the permissions whose client is this address.
				permissions = permissions.ApplyingTo (clientAddress) ;
			}

			if (arguments.GetValueForArgument ("target" , out target)) {
				try {
					Address targetAddress = this.domainsManager.Resolve (new DomainName (target) , default(IoStyle)) ;
					if (targetAddress.IsFullyMasked) {
						Console.WriteLine (" Unable to resolve domain '" + target + "'") ;
						return;
					}
					// A target that cannot be resolved is detected by an ArgumentException or a
					// fully masked result.
					permissions = permissions.TargetingDomainsWithin (targetAddress) ;
				}
				catch (ArgumentException) {
					Console.WriteLine (" Unable to resolve domain '" + target + "'") ;
					return ;
				}
			}

			try {
				Priority priority ;
				// A false return means the switch was absent, and the filter is skipped; an
				// exception, caught below, is treated as an invalid value.
				if (arguments.GetEnumValueForArgument<Priority> ("priority" , out priority)) {
					permissions = permissions.WithPriority (priority) ;
				}
			}
			catch {
				Console.WriteLine (" Invalid priority") ;
				return ;
			}

			try {
				OwnerLevel level ;
				if (arguments.GetEnumValueForArgument<OwnerLevel> ("level" , out level)) {
					permissions = permissions.WithOwnerLevel (level) ;
				}
			}
			catch {
				Console.WriteLine (" Invalid ownership level") ;
				return ;
			}

			foreach (Permission permission in permissions) {
				// Each remaining permission is printed on its own line, with a leading space and
				// no decoration flags.
				Console.WriteLine (" " + permission.ToDecoratedString (DecoratedStringFlags.None)) ;
			}
		}
	}
}
