/*
 * Handles the permission REMove command. The client argument is resolved through the domains
 * manager; if it resolves, the permission for that client and the resolved target is deregistered
 * from the permissions manager. Success, a non-success Result and any exception each produce one
 * console line.
 */
namespace SolraLor
{
	using PRIRORA.CmdInterp;
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SolraLor.Permissions;
	using System;
	using static PRIRORA.NetworkTypes.RoutingAssignerArgs;

	/// <summary>
	/// Implements commands related to the <see cref="PermissionsManager"/> class.
	/// </summary>
	internal sealed class FormScopeDatabaseEditor
	{
		/// <summary>
		/// Create a new <see cref="FormScopeDatabaseEditor"/> instance.
		/// </summary>
		/// <param name="domainsManager">The domains manager.</param>
		/// <param name="permissionsManager">The permissions manager.</param>
		internal FormScopeDatabaseEditor(DomainsManager domainsManager, PermissionsManager permissionsManager)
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
				// Both arguments are mandatory, so a permission is picked for removal only by its
				// client and target pair, not by priority or level.
				return new Cmd("REMove", "Remove a permission from the database.", InsertXmlFile,
					new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
					new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"));
			}
		}

		#endregion

		#region Command Delegates

		/// <summary>
		/// Process the REmove command
		/// </summary>
		private void InsertXmlFile(UserArgumentValues results)
		{
			try
			{
				string domainString;
				results.GetValueForArgument("appliesTo", out domainString);
				Address clientAddress = _domainsManager.Resolve(new DomainName(domainString), IoStyle.Null);
				// A fully masked address means the client name did not resolve, and the command
				// stops before Deregister is reached.
				if (clientAddress.IsFullyMasked)
				{
					Console.WriteLine(string.Format("Unable to resolve client '{0}'", domainString));
					return;
				}

				results.GetValueForArgument("target", out domainString);
				// The target address goes to Deregister as Resolve returned it; only the client is
				// checked for a fully masked result.
				Address targetAddress = _domainsManager.Resolve(new DomainName(domainString), IoStyle.Null);

				var result = _permissionsManager.Deregister(clientAddress, targetAddress);
				// Any Result other than Success is printed by its name.
				if (result == Result.Success)
					Console.WriteLine("Removed permission OK");
				else
					Console.WriteLine(string.Format("Failed to remove permission: {0}", result));
			}
			catch (Exception e)
			{
				Console.WriteLine("Encountered an error removing permission: " + e.Message);
			}
		}

		#endregion

		#region Instance State

		private readonly DomainsManager _domainsManager;
		private readonly PermissionsManager _permissionsManager;

		#endregion
	}
}
