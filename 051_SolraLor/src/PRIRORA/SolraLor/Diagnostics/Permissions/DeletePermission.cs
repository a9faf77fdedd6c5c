/*
 * Provides the REMove diagnostic command, exported through MEF, which deregisters the permission
 * linking a client domain to a target domain. Both names are resolved through the domains manager
 * with the LastMatching style. The outcome, or any exception message, is printed to the console
 * instead of being thrown.
 */
#region Using Directives

using PRIRORA.CmdInterp;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

using System;
using System.ComponentModel.Composition;

#endregion Using Directives

namespace PRIRORA.SolraLor.Diagnostics.Permissions
{
    [Export(typeof(PermissionsCommand))]
    internal sealed class DeletePermission :
      PermissionsCommand
    {
        [ImportingConstructor]
        internal DeletePermission(
          [Import] DomainsManager domains,
          [Import] PermissionsManager permissions)
        {
            this.domains = domains;
            this.permissions = permissions;
        }
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                  "REMove",
                  "Remove a permission from the database.",
                  this.Execute,
                  new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                  new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)")
                );
            }
        }
        private void Execute(UserArgumentValues args)
        {
            try
            {
                args.GetValueForArgument("appliesTo", out string appliesToName);
                // A fully masked client address means the name did not resolve, so the command
                // stops and nothing is deregistered.
                Address appliesTo = this.domains.Resolve(new DomainName(appliesToName), PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.LastMatching);
                if (appliesTo.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve client '{0}'", appliesToName);
                    return;
                }
                args.GetValueForArgument("target", out string targetName);
                Address target = this.domains.Resolve(new DomainName(targetName), PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.LastMatching);
                // The target is passed to Deregister exactly as Resolve returned it, and whatever
                // Result comes back is reported below.
                Result result = this.permissions.Deregister(appliesTo, target);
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
                // Any exception ends the command with its message printed, including one from
                // resolving either name or from Deregister.
                Console.WriteLine("Encountered an error removing permission: {0}", ex.Message);
            }
        }
        private readonly DomainsManager domains;
        private readonly PermissionsManager permissions;
    }
    
}
