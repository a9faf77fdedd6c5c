/*
 * Provides the ADD diagnostic command, exported through MEF, which builds a Permission from
 * command-line arguments and registers it with the permissions manager. Both domain arguments are
 * resolved by name through the domains manager, and a fully masked address is treated as a failed
 * lookup. Priority and ownership level must parse as enum values, while control falls back to
 * Listener. Every outcome, including any exception, is reported on the console rather than thrown.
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
    internal sealed class AddPermission :
      PermissionsCommand
    {
        [ImportingConstructor]
        private AddPermission(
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
                  "ADD",
                  "Add a permission to the database.",
                  this.Execute,
                  new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                  new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
                  new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                  new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                  new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'")
                );
            }
        }
        private void Execute(UserArgumentValues args)
        {
            try
            {
                args.GetValueForArgument("appliesTo", out string appliesToName);
                // LastMatching is passed as the match style. A fully masked result is how Resolve
                // reports a name it could not match, so the command stops before building
                // anything.
                Address appliesTo = this.domains.Resolve(new DomainName(appliesToName), PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.LastMatching);
                if (appliesTo.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '{0}'", appliesToName);
                    return;
                }
                args.GetValueForArgument("target", out string targetName);
                Address target = this.domains.Resolve(new DomainName(targetName), PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.LastMatching);
                if (target.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '{0}'", targetName);
                    return;
                }
                // Priority is checked before level, so when both are invalid only the priority
                // error is printed.
                if (!args.GetEnumValueForArgument("priority", out Priority priority))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }
                if (!args.GetEnumValueForArgument("level", out OwnerLevel level))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }
                // An absent control value and an unparsable one both give false here, so either
                // becomes Listener rather than an error.
                if (!args.GetEnumValueForArgument("control", out ControlLevel control))
                {
                    control = ControlLevel.Listener;
                }
                // The constructor takes level before priority, the reverse of the order in which
                // the arguments were read.
                Permission permission = new Permission(appliesTo, target, level, priority, control);
                // Any result other than Success is printed so the user sees why registration was
                // refused.
                Result result = this.permissions.Register(permission);
                if (result == Result.Success)
                {
                    Console.WriteLine("Registered permission OK");
                }
                else
                {
                    Console.WriteLine("Failed to register permission: {0}", result);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; the stack trace is not printed.
                Console.WriteLine("Encountered an error adding permission: {0}", ex.Message);
            }
        }
        private readonly DomainsManager domains;
        private readonly PermissionsManager permissions;
    }
    
}
