/*
 * Defines the REMove console command. It resolves a client name or host ID and a target domain to
 * addresses through the domains manager. It then asks the permissions manager to deregister the
 * permission that links them, and prints the outcome.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal sealed class DirectoryProviderActivityQueue
    {
        private readonly DomainsManager domainsManager;
        private readonly PermissionsManager permissionsManager;

        internal DirectoryProviderActivityQueue(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase Command
        {
            get

            {
                return new Cmd("REMove", "Remove a permission from the database.", RemovePermission,
                        new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                        new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)")
                        );
            }
        }

        /// <summary>
        /// Any exception thrown while reading arguments, resolving names or deregistering is caught
        /// and printed with its message, so a bad input never escapes this handler.
        /// </summary>
        private void RemovePermission(UserArgumentValues arguments)
        {
            try
            {
                arguments.GetValueForArgument("appliesTo", out string appliesTo);
                var appliesToDomainAddress = domainsManager.Resolve(new DomainName(appliesTo));
                // A fully masked address is how a failed client resolution shows up here, and the
                // command stops before it reaches the permissions manager.
                if (appliesToDomainAddress.IsFullyMasked)
                {
                    Console.WriteLine(string.Format("Unable to resolve client '{0}'", appliesTo));
                    return;
                }

                arguments.GetValueForArgument("target", out string targetDomainAddress);
                var resolvedTarget = domainsManager.Resolve(new DomainName(targetDomainAddress));

                // Any result other than Success is printed by its value rather than treated as an
                // error.
                Result result = permissionsManager.Deregister(appliesToDomainAddress, resolvedTarget);
                if (result == Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                }
                else
                {
                    Console.WriteLine(string.Format("Failed to remove permission: {0}", result));
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Encountered an error removing permission: " + exception.Message);
            }
        }
    }
}
