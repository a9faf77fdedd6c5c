/*
 * Registers the SHOW console command, which lists the permissions held by the imported NetManager,
 * optionally narrowed by four switches. ShowPermissions starts from the full permission sequence
 * and applies each filter that is given, in the order appliesTo, target, priority, level. Each
 * step narrows the previous result, so the filters combine and only permissions matching all of
 * them are printed. A switch that fails to resolve or parse prints a message and ends the command
 * before anything is listed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SolraLor.Diagnostics.Permissions
{
    /// <summary>
    /// Command type for showing current Permissions. 
    /// </summary>
    [Export(typeof(PermissionsCommand))]
    internal sealed class ShowPermissionsCommand : PermissionsCommand
    {
        private readonly NetManager netManager;

        /// <summary>
        /// Only NetManager is imported; its Permissions and Domains members supply the permission
        /// set and domain resolution that the other commands take from separate managers.
        /// </summary>
        [ImportingConstructor]
        private ShowPermissionsCommand([Import] NetManager netManager)
        {
            this.netManager = netManager;
        }
 
        public override CmdBase Cmd
        {
            get
            {
                // All four arguments are switches, so SHOW given none of them prints every
                // permission unfiltered.
                return new Cmd(
                    "SHOW",
                    "Show permissions.",
                    ShowPermissions,
                    new SwitchValueArgument('a', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                    new SwitchValueArgument('t', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                    new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                    new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)")
                    );
            }
        }

        private void ShowPermissions(UserArgumentValues args)
        {
            IEnumerable<Permission> permissions = netManager.Permissions.Permissions;

            // Filter by the host ID
            string hostPiece;
            // Each filter is applied only when reading its switch succeeds; for example, giving
            // both 'p' and 'l' keeps only permissions that match both values.
            if (args.GetValueForArgument("appliesTo", out hostPiece))
            {
                var hostID = netManager.Domains.Resolve(hostPiece);
                // Returning here lists nothing, rather than falling back to an unfiltered listing
                // for a host that could not be resolved.
                if (hostID.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", hostPiece);
                    return;
                }
                permissions = permissions.ApplyingTo(hostID);
            }

            // Filter by 'to'
            string toPiece;
            if (args.GetValueForArgument("target", out toPiece))
            {
                try
                {
                    // A target that cannot be resolved gives a fully masked address, as for the
                    // host, and an ArgumentException is also reported as a failure.
                    var to = netManager.Domains.Resolve(new DomainName(toPiece));
                    if (to.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '{0}'", toPiece);
                        return;
                    }
                    permissions = permissions.TargetingDomainsWithin(to);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", toPiece);
                    return;
                }
            }

            // Filter by priority
            try
            {
                // An exception while reading the priority is reported as an invalid priority and
                // ends the command. A false result only skips this filter.
                Priority priority;
                if (args.GetEnumValueForArgument("priority", out priority))
                {
                    permissions = permissions.WithPriority(priority);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }

            // Filter by level
            try
            {
                // Level follows the same pattern: an exception ends the command, and a false
                // result leaves the sequence unchanged.
                OwnerLevel level;
                if (args.GetEnumValueForArgument("level", out level))
                {
                    permissions = permissions.WithOwnerLevel(level);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            // Dump the permissions to the console
            foreach (var permission in permissions)
            {
                // Each permission goes on its own line, indented by one space like the messages
                // above.
                Console.WriteLine(" {0}", permission.ToDecoratedString(DecoratedStringFlags.None));
            }

        }
    }
}
