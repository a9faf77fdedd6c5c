/*
 * Implements the REMove console command, which deletes the permission held by one client for one
 * target domain. Execute resolves both names to addresses through the domains manager and passes
 * the pair to the permissions manager's Deregister. It then prints the Result that Deregister
 * returns, and any exception is caught and reported.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Permissions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    /// <summary>
    /// A command to remove a permission from the permissions database.
    /// </summary>
    [Export(typeof(PermissionsCommand))]
    internal sealed class RemovePermissionCommand : PermissionsCommand
    {
        /// <summary>
        /// The domains.
        /// </summary>
        private readonly DomainsManager domains;

        /// <summary>
        /// The permissions manager.
        /// </summary>
        private readonly PermissionsManager permissionsManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemovePermissionCommand" /> class.
        /// </summary>
        /// <param name="domains">The domains manager.</param>
        /// <param name="permissionsManager">The permissions manager.</param>
        [ImportingConstructor]
        internal RemovePermissionCommand([Import] DomainsManager domains, [Import] PermissionsManager permissionsManager)
        {
            this.domains = domains;
            this.permissionsManager = permissionsManager;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public override CmdBase Cmd
        {
            get
            {
                // The permission is identified by client and target only. Priority, level and
                // control play no part in the lookup, unlike in the ADD command.
                return new Cmd("REMove", "Remove a permission from the database.", Execute,
                               new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                               new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"));
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void Execute(UserArgumentValues args)
        {
            try
            {
                string appliesTo;
                args.GetValueForArgument("appliesTo", out appliesTo);

                var client = this.domains.Resolve(new DomainName(appliesTo), IoStyle.EnGarde);
                // A fully masked address is treated as an unresolved client, and the command stops
                // before the permissions manager is called.
                if (client.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve client '{0}'", appliesTo);
                    return;
                }

                string target;
                args.GetValueForArgument("target", out target);

                var targetAddress = this.domains.Resolve(new DomainName(target), IoStyle.EnGarde);

                // Only Result.Success is reported as removed; any other value is printed as the
                // reason.
                var result = permissionsManager.Deregister(client, targetAddress);

                if (result == Result.Success)
                    Console.WriteLine("Removed permission OK");
                else
                    Console.WriteLine("Failed to remove permission: {0}", result);
            }
            catch (Exception e)
            {
                // An exception, such as one thrown while building or resolving a DomainName, is
                // reported by its message instead of leaving Execute.
                Console.WriteLine("Encountered an error removing permission: {0}", e.Message);
            }
        }
    }
}
