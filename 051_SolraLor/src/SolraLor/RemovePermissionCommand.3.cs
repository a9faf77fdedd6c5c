/*
 * Implements the permission REMove command. It resolves the client and target to addresses, asks
 * the PermissionsManager to deregister the permission between them, and prints the outcome.
 */
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Permissions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using System;
using System.ComponentModel.Composition;

namespace SolraLor
{
    [Export(typeof(PermissionsCommand))]
    internal sealed class RemovePermissionCommand : PermissionsCommand
    {
        readonly DomainsManager domains;
        readonly PermissionsManager permissions;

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

        void Execute(UserArgumentValues args)
        {
            try
            {
                string clientName;
                // The return value is ignored, so the string goes straight to DomainName and
                // Resolve. Anything they throw is reported by the catch at the end.
                args.GetValueForArgument("appliesTo", out clientName);
                Address clientAddress = domains.Resolve(new DomainName(clientName),
                                                    IoStyle.DefaultCommandLike);
                // A fully masked client address means the name did not resolve, so nothing is sent
                // to the manager.
                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve client '{0}'", clientName);
                    return;
                }

                string targetName;
                args.GetValueForArgument("target", out targetName);
                // The target address goes to Deregister exactly as Resolve returns it, and the
                // manager's Result then decides the reply.
                Address target = domains.Resolve(new DomainName(targetName),
                                                      IoStyle.DefaultCommandLike);

                // A permission is removed by its client and target pair alone; priority, level and
                // control play no part.
                Result result = permissions.Deregister(clientAddress, target);

                if (result == Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                    return;
                }

                // Any result other than Success is printed in its string form.
                Console.WriteLine("Failed to remove permission: {0}", result);
            }
            catch (Exception e)
            {
                // Any exception from resolution or deregistration is reported by its message, and
                // the command does not rethrow.
                Console.WriteLine("Encountered an error removing permission: {0}", e.Message);
            }
        }
    }
}
