/*
 * Provides the SHOW diagnostic command, exported through MEF, which prints the permissions held by
 * the net manager. Each supplied switch passes the sequence through one more call, keyed in turn
 * by client domain, target domain, priority and ownership level. Absent switches leave the
 * sequence unchanged. A domain that fails to resolve, or an enum value that fails to parse, prints
 * a message and ends the command before anything is listed. Every output line begins with a space.
 */
#region Using Directives

using PRIRORA.CmdInterp;

using PRIRORA.SolraLor.Permissions;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

#endregion Using Directives

namespace PRIRORA.SolraLor.Diagnostics.Permissions
{
    [Export(typeof(PermissionsCommand))]
    internal sealed class ShowPermissions :
      PermissionsCommand
    {
        [ImportingConstructor]
        private ShowPermissions(
          [Import] NetManager netManager)
        {
            this.netManager = netManager;
        }
        public override CmdBase Cmd
        {
            get
            {
                // All four arguments are switch values, so any combination may be given, or none.
                // With none, every permission is printed.
                return new Cmd(
                  "SHOW",
                  "Show permissions.",
                  this.Execute,
                  new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                  new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                  new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                  new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)")
                );
            }
        }
        private void Execute(UserArgumentValues args)
        {
            IEnumerable<Permission> permissions = this.netManager.Permissions.Permissions;
            if (args.GetValueForArgument("appliesTo", out string appliesToName))
            {
                // The client name is resolved with Address.FullyMasked passed in, and a masked
                // result is taken to mean the name could not be resolved.
                Address appliesTo = this.netManager.DisconnectDialog.ChangeMemoryAndTestStream(appliesToName, Address.FullyMasked);
                if (appliesTo.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", appliesToName);
                    return;
                }
                permissions = permissions.ApplyingTo(appliesTo);
            }
            if (args.GetValueForArgument("target", out string targetName))
            {
                try
                {
                    // Target resolution reports failure by throwing ArgumentException or by a
                    // masked address, as for the client.
                    Address target = this.netManager.Domains.Resolve(new DomainName(targetName), PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.LastMatching);
                    if (target.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '{0}'", targetName);
                        return;
                    }
                    permissions = permissions.TargetingDomainsWithin(target);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", targetName);
                    return;
                }
            }
            try
            {
                // Any exception from reading the value or from WithPriority is reported as an
                // invalid priority and ends the command. A false return simply leaves this filter
                // off.
                if (args.GetEnumValueForArgument("priority", out Priority priority))
                {
                    permissions = permissions.WithPriority(priority);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }
            try
            {
                // Ownership level is handled the same way as priority. A false return skips the
                // filter, and any exception prints the level error and stops.
                if (args.GetEnumValueForArgument("level", out OwnerLevel level))
                {
                    permissions = permissions.WithOwnerLevel(level);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }
            foreach (Permission permission in permissions)
            {
                // Each remaining permission is formatted with the net manager and no decoration
                // flags, one per line.
                Console.WriteLine(" {0}", permission.ToDecoratedString(this.netManager, DecoratedStringFlags.None));
            }
        }
        private readonly NetManager netManager;
    }
    
}
