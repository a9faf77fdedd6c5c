/*
 * Handles the permission ADD command. The two domain arguments are resolved to addresses through
 * the domains manager, then the priority, ownership level and optional control level are parsed as
 * enums. The resulting Permission is registered with the permissions manager. Each failed step
 * prints a message and returns before Register is called, so a rejected command registers nothing.
 * Any exception raised along the way is caught and reported on the console.
 */
namespace SolraLor
{
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SolraLor.Permissions;
	using System;
	using static PRIRORA.NetworkTypes.RoutingAssignerArgs;
	using PRIRORA.CmdInterp;

	/// <summary>
	/// Implements commands related to the <see cref="PermissionsManager"/> class.
	/// </summary>
	internal sealed class ContextProviderDatabaseEditor
	{
		/// <summary>
		/// Create a new <see cref="ContextProviderDatabaseEditor"/> instance.
		/// </summary>
		/// <param name="domainsManager">The domains manager.</param>
		/// <param name="permissionsManager">The permissions manager.</param>
		internal ContextProviderDatabaseEditor(DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			_domainsManager = domainsManager;
			_permissionsManager = permissionsManager;
		}

		#region Commands

		/// <summary>
		/// Obtain a command for exposure at a level.
		/// </summary>
		internal CmdBase EnableQueue
		{
			get
			{
				// Control is the only optional argument; when it is missing, the delegate falls
				// back to Listener.
				return new Cmd("ADD", "Add a permission to the database.", InsertXmlFile,
					new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
					new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
					new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
					new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
					new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'"));
			}
		}

		#endregion

		#region Command Delegates

		/// <summary>
		/// Process the ADD command
		/// </summary>
		private void InsertXmlFile(UserArgumentValues results)
		{
			try
			{
				string domainString;
				results.GetValueForArgument("appliesTo", out domainString);
				// A fully masked address is how a failed resolve shows up here, so it is checked
				// before the address is used.
				Address addressAppliesTo = _domainsManager.Resolve(new DomainName(domainString), IoStyle.Null);
				if (addressAppliesTo.IsFullyMasked)
				{
					Console.WriteLine("Unable to resolve domain '" + domainString + "'");
					return;
				}

				results.GetValueForArgument("target", out domainString);
				Address addressTarget = _domainsManager.Resolve(new DomainName(domainString), IoStyle.Null);
				if (addressTarget.IsFullyMasked)
				{
					Console.WriteLine("Unable to resolve target '" + domainString + "'");
					return;
				}

				Priority priority;
				// Unlike control, a missing or unparsable priority stops the command, and so does
				// the level below.
				if (!results.GetEnumValueForArgument("priority", out priority))
				{
					Console.WriteLine("Invalid priority");
					return;
				}

				OwnerLevel level;
				if (!results.GetEnumValueForArgument("level", out level))
				{
					Console.WriteLine("Invalid ownership level");
					return;
				}

				ControlLevel control;
				// For example, ADD with no control value, or one that does not parse, registers a
				// listener permission.
				if (!results.GetEnumValueForArgument("control", out control))
					control = ControlLevel.Listener;

				// The constructor takes the level before the priority, which is not the order the
				// arguments are read in.
				var permission = new Permission(addressAppliesTo, addressTarget, level, priority, control);

				var result = _permissionsManager.Register(permission);
				// Any Result other than Success is printed by name, not thrown.
				if (result == Result.Success)
					Console.WriteLine("Registered permission OK");
				else
					Console.WriteLine(string.Format("Failed to register permission: {0}", result));
			}
			catch (Exception e)
			{
				// Only the exception message is shown, and the command returns normally to the
				// interpreter.
				Console.WriteLine("Encountered an error adding permission: " + e.Message);
			}
		}

		#endregion

		#region Instance State

		private readonly DomainsManager _domainsManager;
		private readonly PermissionsManager _permissionsManager;

		#endregion
	}
}
