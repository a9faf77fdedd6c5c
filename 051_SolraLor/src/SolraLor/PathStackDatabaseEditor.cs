/*
 * Handles the permission SHOW command. It starts from every registered permission, narrows the
 * list with whichever optional switches were supplied, and prints what remains, one indented line
 * per permission. The filters are applied one after another to the same query, so SHOW with no
 * switches lists everything. A switch value that cannot be resolved or parsed prints an indented
 * message and stops before anything is listed.
 */
namespace SolraLor
{
	using PRIRORA.CmdInterp;
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.CoreComponentsImporter;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SolraLor.Permissions;
	using System;
	using System.Collections.Generic;
	using static PRIRORA.NetworkTypes.RoutingAssignerArgs;

	/// <summary>
	/// Implements Show command for the Permission command level.
	/// </summary>
	internal sealed class PathStackDatabaseEditor
	{
		/// <summary>
		/// Create a new <see cref="PathStackDatabaseEditor"/> instance.
		/// </summary>
		/// <param name="domainsManager">The domains manager.</param>
		/// <param name="permissionsManager">The permissions manager.</param>
		internal PathStackDatabaseEditor(DomainsManager domainsManager, PermissionsManager permissionsManager)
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
				return new Cmd("SHOW", "Show permissions.", InsertXmlFile,
					new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
					new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
					new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
					new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)"));
			}
		}

		#endregion

		#region Command delegates

		/// <summary>
		/// Show permissions from the database.
		/// </summary>
		private void InsertXmlFile(UserArgumentValues results)
		{
			// Each supplied switch below replaces this with a narrower query.
			IEnumerable<Permission> query = _permissionsManager.Permissions;

			if (results.GetValueForArgument("appliesTo", out string clientString))
			{
				// The client is resolved through the net table, not the domains manager, with
				// Address.FullyMasked passed in and then checked for.
				Address clientAddress = NetTableProvider.NetTable.Resolve(clientString, Address.FullyMasked);
				if (clientAddress.IsFullyMasked)
				{
					Console.WriteLine(" Unable to resolve domain '" + clientString + "'");
					return;
				}
				query = query.ApplyingTo(clientAddress);
			}

			if (results.GetValueForArgument("target", out string targetName))
			{
				try
				{
					// Building the DomainName can throw ArgumentException for a malformed name,
					// which is reported like a name that resolves to nothing.
					Address targetAddress = _domainsManager.Resolve(new DomainName(targetName), IoStyle.Null);
					if (targetAddress.IsFullyMasked)
					{
						Console.WriteLine(" Unable to resolve domain '" + targetName + "'");
						return;
					}
					query = query.TargetingDomainsWithin(targetAddress);
				}
				catch (ArgumentException)
				{   // invalid domain name
					Console.WriteLine(" Unable to resolve domain '" + targetName + "'");
					return;
				}
			}

			try
			{
				// A false return leaves the query unfiltered; any exception while reading the
				// value is reported as an invalid priority. For example, "-p Exclusive" alone
				// keeps only exclusive permissions.
				if (results.GetEnumValueForArgument("priority", out Priority priority))
					query = query.WithPriority(priority);
			}
			catch
			{
				Console.WriteLine(" Invalid priority");
				return;
			}

			try
			{
				if (results.GetEnumValueForArgument("level", out OwnerLevel level))
					query = query.WithOwnerLevel(level);
			}
			catch
			{
				Console.WriteLine(" Invalid ownership level");
				return;
			}

			// If no permission matches, nothing is printed.
			foreach (var perm in query)
				Console.WriteLine(' ' + perm.ToDecoratedString(NetManager.Instance, DecoratedStringFlags.None));
		}

		#endregion

		#region Instance State

		private readonly DomainsManager _domainsManager;
		private readonly PermissionsManager _permissionsManager;

		#endregion
	}
}
