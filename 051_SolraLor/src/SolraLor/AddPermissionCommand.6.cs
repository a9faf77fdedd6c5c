/*
 * Implements the ADD console command, which turns four mandatory text arguments and one optional
 * one into a Permission and registers it with the permissions manager. Execute first resolves the
 * client and target names to addresses through the domains manager. It then parses priority,
 * ownership level and control. It stops at the first value it cannot use and prints why, so
 * nothing is registered unless every step succeeds. Any exception along the way is caught and its
 * message printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
	/// <summary>
	/// The command that adds a permission.
	/// </summary>
	internal sealed class AddPermissionCommand 
	{
		private readonly DomainsManager domainsManager ;
		private readonly PermissionsManager permissionsManager ;

		internal AddPermissionCommand (DomainsManager domainsManager , PermissionsManager permissionsManager)
		{
			this.domainsManager = domainsManager ;
			this.permissionsManager = permissionsManager ;
		}

		internal CmdBase Command {
			get {
				return new Cmd ("ADD" , "Add a permission to the database." , 
					Execute , 
					new MandatoryArgument ("appliesTo" , "Domain to which the permission applies {0}" , "(numerical Host ID OR a name string)") , 
					new MandatoryArgument ("target" , "Domain targeted by the permission {0}" , "(dot-separated, numerical address OR domain name)") , 
					new MandatoryArgument ("priority" , "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')") ,
					new MandatoryArgument ("level" , "Level of ownership of the client ('guest' or 'owner')") , 
					new OptionalArgument ("control" , "Level of control that client has ('listener' or 'controller'")
				) ;
			}
		}

		private void Execute (UserArgumentValues arguments)
		{
			try {
				string appliesTo ;
				arguments.GetValueForArgument ("appliesTo" , out appliesTo) ;
				// Resolve reports a name it could not match by returning a fully masked address;
				// the target gets the same check below.
				Address clientAddress = this.domainsManager.Resolve (new DomainName (appliesTo) , default(IoStyle)) ;

				if (clientAddress.IsFullyMasked) {
					Console.WriteLine ("Unable to resolve domain '" + appliesTo + "'") ;
					return ;
				}

				string target ;
				arguments.GetValueForArgument ("target" , out target) ;
				Address targetAddress = this.domainsManager.Resolve (new DomainName (target) , default(IoStyle)) ;
				if (targetAddress.IsFullyMasked) {
					Console.WriteLine ("Unable to resolve target '" + target + "'") ;
					return ;
				}

				Priority priority ;
				// A false return here ends the command, because priority and level, unlike
				// control, have no default.
				if (!arguments.GetEnumValueForArgument<Priority> ("priority" , out priority)) {
					Console.WriteLine ("Invalid priority") ;
					return ;
				}

				OwnerLevel level ;
				if (!arguments.GetEnumValueForArgument<OwnerLevel> ("level" , out level)) {
					Console.WriteLine ("Invalid ownership level") ;
					return ;
				}

				ControlLevel control ;
				if (!arguments.GetEnumValueForArgument<ControlLevel> ("control" , out control)) {
					// Whenever the lookup returns false, for example when the optional control
					// argument is left out, the permission is built as a listener.
					control = ControlLevel.Listener ;
				}

				// The constructor takes level before priority, which is the reverse of their order
				// on the command line.
				Permission permission = new Permission (clientAddress , targetAddress , level , priority , control) ;

				// Any Result other than Success is printed by name, so the user sees why
				// registration was refused.
				Result result = this.permissionsManager.Register (permission) ;
				if (result == Result.Success) {
					Console.WriteLine ("Registered permission OK") ;
				}
				else {
					Console.WriteLine (string.Format ("Failed to register permission: {0}" , result)) ;
				}
			}
			catch (Exception exception) {
				Console.WriteLine ("Encountered an error adding permission: " + exception.Message) ;
			}
		}
	}
}
