/*
 * Removes a permission through the 'REMOVE' command. RemovePermission resolves the client and
 * target names with the DomainsManager. It passes both addresses to PermissionsManager.Deregister
 * and prints the Result. Exceptions are caught and reported as a console message.
 */
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;
using System;
using PRIRORA.SolraLor;

namespace SolraLor
{
	/// <summary>
	/// Command builder for 'REMOVE' command
	/// </summary>
	internal sealed class ConnectionProvider
	{
		private readonly DomainsManager domainsManager;
		private readonly PermissionsManager permissionsManager;

		internal ConnectionProvider(DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			this.domainsManager = domainsManager;
			this.permissionsManager = permissionsManager;
		}

        /// <summary>
        /// Builds the command on each read. Its two mandatory arguments are the names read back in
        /// RemovePermission.
        /// </summary>
        internal CmdBase GenerateAspect
		{
			get 
			{
				return new Cmd("REMove",
					  "Remove a permission from the database.",
					  RemovePermission,
					  new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
					  new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"));
			}
		}

		private void RemovePermission(UserArgumentValues args)
		{
			try
			{
				string applies;
				args.GetValueForArgument("appliesTo", out applies);
				Address client = domainsManager.Resolve(new DomainName(applies));

				// A fully masked address means the client name did not resolve, so nothing is
				// deregistered.
				if (client.IsFullyMasked)
				{
					Console.WriteLine(string.Format("Unable to resolve client '{0}'", client));
					return;
				}

				string target;
				args.GetValueForArgument("target", out target);
				Address resource = domainsManager.Resolve(new DomainName(target));

				// The client and target addresses select the permission to remove. Any Result
				// other than Success is printed by name.
				Result result = permissionsManager.Deregister(client, resource);

				if (result == Result.Success)
					Console.WriteLine("Removed permission OK");
				else
					Console.WriteLine(string.Format("Failed to remove permission: {0}", result));
			}
			catch (Exception ex)
			{
				// Errors raised while parsing names, resolving them or deregistering stop the
				// command here with their message.
				Console.WriteLine("Encountered an error removing permission: " + ex.Message);
			}
		}
	}
}
