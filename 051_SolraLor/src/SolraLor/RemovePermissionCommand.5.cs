/*
 * Handles the REMove console command, which asks the permissions manager to deregister the
 * permission for a client and target pair. The client name must resolve to an address that is not
 * fully masked. The target is resolved and passed on as is. The outcome is reported from the
 * Result returned by Deregister. Exceptions are caught and printed.
 */
using JetBrains.Annotations;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using static System.Console;

namespace SolraLor
{
    internal sealed class RemovePermissionCommand
    {
        private readonly DomainsManager domainsManager;

        private readonly PermissionsManager permissionsManager;

        internal RemovePermissionCommand(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        /// <summary>
        /// Only the two addresses are taken, because Deregister identifies a permission by its
        /// provider and target pair alone.
        /// </summary>
        [NotNull]
        internal CmdBase Command =>
            new Cmd("REMove", "Remove a permission from the database.", Execute,
                new MandatoryArgument("appliesTo", "Client to which the permission applies {0}",
                    "(numerical Host ID OR a name string)"),
                new MandatoryArgument("target", "Domain targeted by the permission {0}",
                    "(dot-separated, numerical address OR domain name)")
            );

        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                arguments.GetValueForArgument("appliesTo", out string appliesTo);
                Address provider = domainsManager.Resolve(new DomainName(appliesTo));
                // A fully masked address means the client name could not be resolved, so the
                // command stops before calling Deregister.
                if (provider.IsFullyMasked)
                {
                    WriteLine($"Unable to resolve client '{appliesTo}'");
                    return;
                }

                arguments.GetValueForArgument("target", out string target);
                Address address = domainsManager.Resolve(new DomainName(target));
                // Any Result other than Success is printed by name, so a missing permission or
                // other refusal shows up in the failure message.
                Result result = permissionsManager.Deregister(provider, address);
                if (result == Result.Success)
                    WriteLine("Removed permission OK");
                else
                    WriteLine($"Failed to remove permission: {result}");
            }
            catch (System.Exception ex)
            {
                // The catch covers resolution and deregistration, so a failure only prints a
                // message and does not propagate.
                WriteLine("Encountered an error removing permission: " + ex.Message);
            }
        }
    }
}
