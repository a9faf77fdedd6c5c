/*
 * Builds the console command REMove, which resolves a client and a target and asks the permissions
 * manager to deregister the permission that links them. The client must resolve before anything
 * else happens; the Result from Deregister decides the message. Any exception is caught and
 * printed.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    /// <summary>
    /// Command for removing permissions.
    /// </summary>
    internal sealed class RemovePermissionCommand
    {
        #region Private Fields

        private readonly DomainsManager domainsManager;

        private readonly PermissionsManager permissionsManager;

        #endregion

        internal RemovePermissionCommand(DomainsManager domainsManager,
                                                   PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase Command
        {
            get
            {
                // Only client and target are taken, so that pair is all Deregister gets to pick
                // the permission.
                return new Cmd("REMove",
                               "Remove a permission from the database.",
                               Execute,
                               new MandatoryArgument("appliesTo",
                                                     "Client to which the permission applies {0}",
                                                     "(numerical Host ID OR a name string)"),
                               new MandatoryArgument("target",
                                                     "Domain targeted by the permission {0}",
                                                     "(dot-separated, numerical address OR domain name)"));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                string clientString;
                // The return value is not checked; an unknown client shows up as a fully masked
                // address from Resolve.
                args.GetValueForArgument("appliesTo", out clientString);
                var client = domainsManager.Resolve(new DomainName(clientString));

                // The command stops here, before Deregister is called, when the client cannot be
                // resolved.
                if (client.IsFullyMasked)
                {
                    System.Console.WriteLine(string.Format("Unable to resolve client '{0}'", clientString));
                    return;
                }

                string targetString;
                args.GetValueForArgument("target", out targetString);
                // The target address goes to Deregister as resolved, and the Result returned
                // decides what is printed.
                var target = domainsManager.Resolve(new DomainName(targetString));

                // Any Result other than Success is printed by name.
                var result = permissionsManager.Deregister(client, target);

                if (result == Result.Success)
                {
                    System.Console.WriteLine("Removed permission OK");
                }
                else
                {
                    System.Console.WriteLine(string.Format("Failed to remove permission: {0}", result));
                    return;
                }
            }
            catch (System.Exception e)
            {
                // Exceptions from DomainName, Resolve or Deregister all end here.
                System.Console.WriteLine("Encountered an error removing permission: " + e.Message);
            }
        }
    }
}
