/*
 * Provides the REMove permissions command, which deregisters the permission that a client holds
 * over a target domain. The client name is resolved first, and a fully masked result stops the
 * command. The target is then resolved, both addresses go to Deregister, and the outcome is
 * printed.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Diagnostics.Permissions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    [Export(typeof (PermissionsCommand))]
    sealed class PageProviderServerLayout : PermissionsCommand
    {
        readonly DomainsManager domains;
        readonly PermissionsManager permissions;

        /// <summary>
        /// Composition calls this constructor with the domains and permissions managers.
        /// </summary>
        [ImportingConstructor]
        internal PageProviderServerLayout([Import] DomainsManager domains, [Import] PermissionsManager permissions)
        {
            this.domains = domains;
            this.permissions = permissions;
        }

        public override PRIRORA.CmdInterp.CmdBase Cmd
        {
            get
            {
                return new PRIRORA.CmdInterp.Cmd(
                    "REMove", "Remove a permission from the database.",
                    RemovePermission,
                    new PRIRORA.CmdInterp.MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                    new PRIRORA.CmdInterp.MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)")
                );
            }
        }

        void RemovePermission(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            try
            {
                string appliesTo;
                args.GetValueForArgument("appliesTo", out appliesTo);
                // Resolve returns a fully masked address when the client name cannot be resolved.
                var clientAddress = this.domains.Resolve(new PRIRORA.SolraLor.DomainName(appliesTo));
                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve client '{0}'", appliesTo);
                    return;
                }

                string target;
                args.GetValueForArgument("target", out target);
                var targetAddress = this.domains.Resolve(new PRIRORA.SolraLor.DomainName(target));

                // The permission is identified by the client and target addresses alone; priority
                // and levels play no part in removal.
                var result = this.permissions.Deregister(clientAddress, targetAddress);
                // Any result other than Success is printed with its value.
                if (result == Result.Success)
                    Console.WriteLine("Removed permission OK");
                else
                    Console.WriteLine("Failed to remove permission: {0}", result);
            }
            catch (Exception ex)
            {
                // Exceptions from resolution or deregistration are reported by message and not
                // rethrown.
                Console.WriteLine("Encountered an error removing permission: {0}", ex.Message);
            }
        }
    }
}
