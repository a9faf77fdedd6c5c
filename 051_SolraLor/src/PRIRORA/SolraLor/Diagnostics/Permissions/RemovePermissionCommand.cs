/*
 * Registers the REMove console command, which deletes the permission that links a client domain to
 * a target domain. Both arguments are resolved through the imported domains manager and passed
 * together to the permissions manager's Deregister. The Result it returns decides which message is
 * printed. The client is checked for a fully masked address before Deregister is called.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SolraLor.Diagnostics.Permissions
{
    /// <summary>
    /// Command type for removing a Permission.
    /// </summary>
    [Export(typeof(PermissionsCommand))]
    internal sealed class RemovePermissionCommand : PermissionsCommand
    {
        private readonly DomainsManager domains;
        private readonly PermissionsManager permissions;

        /// <summary>
        /// MEF builds the command through this constructor and injects both managers.
        /// </summary>
        [ImportingConstructor]
        internal RemovePermissionCommand([Import] DomainsManager domains,
                                     [Import] PermissionsManager permissions)
        {
            this.domains = domains;
            this.permissions = permissions;
        }

        public override CmdBase Cmd
        {
            get
            {
                // Only these two arguments identify the permission to remove; priority, level and
                // control play no part here.
                return new Cmd(
                    "REMove",
                    "Remove a permission from the database.",
                    RemovePermission,
                    new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                    new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)")
                    );
            }
        }

        /// <summary>
        /// Any exception from resolving or deregistering is caught and printed, so a failed removal
        /// never reaches the interpreter.
        /// </summary>
        private void RemovePermission(UserArgumentValues args)
        {
            try
            {
                // Resolve the client's host ID
                string clientString;
                args.GetValueForArgument("appliesTo", out clientString);
                var clientArgs = domains.Resolve(new DomainName(clientString));
                // A fully masked address means the client could not be resolved, so nothing is
                // deregistered.
                if (clientArgs.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve client '{0}'", clientString);
                    return;
                }
                // Resolve the target domain
                string targetString;
                args.GetValueForArgument("target", out targetString);
                var targetArgs = domains.Resolve(new DomainName(targetString));

                // Attempt to deregister the permission
                var result = permissions.Deregister(clientArgs, targetArgs);
                // Any other Result is printed as it stands, which shows the user why the removal
                // did not happen.
                if (result == Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                }
                else
                {
                    Console.WriteLine("Failed to remove permission: {0}", result);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error removing permission: {0}", ex.Message);
            }
        }
    }
}
