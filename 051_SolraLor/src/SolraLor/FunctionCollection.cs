/*
 * Provides the REMove command, which deletes one permission from the PermissionsManager. OnRemove
 * resolves the client and the target through the DomainsManager and passes both addresses to
 * Deregister. It then prints either a success line or the returned Result. Any exception thrown
 * along the way is caught and reported by its message, so the command does not throw out to its
 * caller.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Permissions;
    using PRIRORA.NetworkTypes.RoutingAssignerArgs;

    internal sealed class FunctionCollection
    {
        private readonly DomainsManager domainManager;
        private readonly PermissionsManager permissionManager;

        internal FunctionCollection(DomainsManager domainManager, PermissionsManager permissionManager)
        {
            this.domainManager = domainManager;
            this.permissionManager = permissionManager;
        }

        internal CmdBase Remove
        {
            get
            {
                return new Cmd(
                    "REMove",
                    "Remove a permission from the database.",
                    this.OnRemove,
                    new MandatoryArgument(
                        "appliesTo",
                        "Client to which the permission applies {0}",
                        "(numerical Host ID OR a name string)"),
                    new MandatoryArgument(
                        "target",
                        "Domain targeted by the permission {0}",
                        "(dot-separated, numerical address OR domain name)"));
            }
        }

        private void OnRemove(UserArgumentValues args)
        {
            try
            {
                string client;
                args.GetValueForArgument("appliesTo", out client);
                Address resolvedClient = this.domainManager.Resolve(new DomainName(client), IoStyle.Invariant);
                // A fully masked address marks a client that could not be resolved, so the command
                // stops before touching any permissions.
                if (resolvedClient.IsFullyMasked)
                {
                    Console.WriteLine(string.Format("Unable to resolve client '{0}'", client));
                    return;
                }

                string targetDomain;
                args.GetValueForArgument("target", out targetDomain);
                Address resolvedTarget = this.domainManager.Resolve(new DomainName(targetDomain), IoStyle.Invariant);
                Result deregisterResult = this.permissionManager.Deregister(resolvedClient, resolvedTarget);
                // Any Result other than Success counts as a failure, and its value is printed as
                // it stands.
                if (deregisterResult == Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                }
                else
                {
                    Console.WriteLine(string.Format("Failed to remove permission: {0}", deregisterResult));
                }
            }
            catch (Exception ex)
            {
                // This catch covers argument reading, both resolutions and the deregistration
                // alike, and reports only the exception message.
                Console.WriteLine(string.Format("Encountered an error removing permission: {0}", ex.Message));
            }
        }
    }
}
