/*
 * Adds one permission from the console 'ADD' command. GenerateAspect builds the command and binds
 * AddPermission as its handler. AddPermission resolves the client and target names through the
 * DomainsManager and stops at the first value it cannot resolve or parse. It then builds a
 * Permission and registers it with the PermissionsManager. Every outcome, including a caught
 * exception, is reported on the console, not returned.
 */
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;
using System;
using PRIRORA.SolraLor;

namespace SolraLor
{
	/// <summary>
	/// Command builder for 'ADD' command
	/// </summary>
	internal sealed class ActivityEventArgs
	{
		private readonly DomainsManager domainsManager;
		private readonly PermissionsManager permissionsManager;
			
		internal ActivityEventArgs(DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			this.domainsManager = domainsManager;
			this.permissionsManager = permissionsManager;
		}

        /// <summary>
        /// Each read builds a new Cmd. The argument names declared here must match the strings
        /// AddPermission reads back, or those lookups find nothing.
        /// </summary>
        internal CmdBase GenerateAspect
		{
			get 
			{
				return new Cmd("ADD",
					  "Add a permission to the database.",
					  AddPermission,
					  new MandatoryArgument("appliesTo","Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
					  new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
					  new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
					  new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
					  new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'"));
			}
		}

		private void AddPermission(UserArgumentValues args)
		{
			try
			{
				string applies;
				args.GetValueForArgument("appliesTo", out applies);
				Address client = domainsManager.Resolve(new DomainName(applies));

				// Resolve signals an unresolvable name with a fully masked address. The method
				// returns before anything reaches the permissions manager.
				if (client.IsFullyMasked)
				{
					Console.WriteLine("Unable to resolve domain '" + applies + "'");
					return;
				}

				string target;
				args.GetValueForArgument("target", out target);
				Address resource = domainsManager.Resolve(new DomainName(target));

				if (resource.IsFullyMasked)
				{
					Console.WriteLine("Unable to resolve target '" + target + "'");
					return;
				}

				Priority priority;

				if (!args.GetEnumValueForArgument<Priority>("priority", out priority))
				{
					Console.WriteLine("Invalid priority");
					return;
				}

				OwnerLevel owner;

				if (!args.GetEnumValueForArgument<OwnerLevel>("level", out owner))
				{
					Console.WriteLine("Invalid ownership level");
					return;
				}

				// Control is optional. If it is missing or cannot be parsed,
				// GetEnumValueForArgument returns false and Listener is used. For example, 'ADD a
				// b overriding owner' registers a listener permission.
				ControlLevel control;
				
				if (!args.GetEnumValueForArgument("control", out control))
					control = ControlLevel.Listener;

				Permission deploymentData = new Permission(client, resource, owner, priority, control);
				Result result = permissionsManager.Register(deploymentData);

				// Any Result other than Success is printed through its string form, so the console
				// shows why registration was refused.
				if (result == Result.Success)
					Console.WriteLine("Registered permission OK");
				else
					Console.WriteLine(string.Format("Failed to register permission: {0}", result));
			}
			catch (Exception ex)
			{
				// Exceptions from building a DomainName, resolving it or registering end the
				// command here with their message. They do not reach the command interpreter.
				Console.WriteLine("Encountered an error adding permission: " + ex.Message);
			}
		}
	}
}
