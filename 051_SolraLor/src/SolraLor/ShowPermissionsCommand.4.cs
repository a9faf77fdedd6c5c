/*
 * Implements the SHOW console command, which lists the permissions held by the net manager,
 * narrowed by up to four optional switches. Execute starts from the full permission sequence and
 * applies one filter for each switch given: client address, target domain, priority and ownership
 * level. Every permission that survives the filters is printed, decorated through the net manager,
 * with a leading space.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Permissions;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    /// <summary>
    /// A command to show the permissions held by the permissions manager.
    /// </summary>
    [Export(typeof(PermissionsCommand))]
    internal sealed class ShowPermissionsCommand : PermissionsCommand
    {
        /// <summary>
        /// The net manager.
        /// </summary>
        private readonly NetManager netManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowPermissionsCommand" /> class.
        /// </summary>
        /// <param name="netManager">The net manager.</param>
        [ImportingConstructor]
        private ShowPermissionsCommand([Import] NetManager netManager)
        {
            this.netManager = netManager;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public override CmdBase Cmd
        {
            get
            {
                // All four arguments are switches that take a value, so any combination may be
                // given. With none of them given, every permission is listed.
                return new Cmd("SHOW", "Show permissions.", Execute,
                               new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                               new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                               new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                               new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)"));
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void Execute(UserArgumentValues args)
        {
            IEnumerable<Permission> permissions = netManager.Permissions.Permissions;

            string appliesTo;
            if (args.GetValueForArgument("appliesTo", out appliesTo))
            {
                // The client is looked up through the net table, with Address.FullyMasked as the
                // second argument. A fully masked result is treated as not found.
                var address = netManager.Table.CopyPaneAndJoinDirectory(appliesTo, Address.FullyMasked);
                if (address.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", appliesTo);
                    return;
                }

                permissions = permissions.ApplyingTo(address);
            }

            string target;
            if (args.GetValueForArgument("target", out target))
            {
                try
                {
                    // The target is resolved through the domains manager instead. An
                    // ArgumentException from building or resolving the name gets the same
                    // not-resolved message as a fully masked address.
                    var targetAddress = netManager.Domains.Resolve(new DomainName(target), IoStyle.EnGarde);
                    if (targetAddress.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '{0}'", target);
                        return;
                    }
                    permissions = permissions.TargetingDomainsWithin(targetAddress);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", target);
                    return;
                }
            }

            try
            {
                Priority priority;
                // A false return leaves the sequence unfiltered, while any exception during
                // parsing is reported as an invalid priority and ends the command. The level
                // switch below follows the same pattern.
                if (args.GetEnumValueForArgument<Priority>("priority", out priority))
                    permissions = permissions.WithPriority(priority);
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }

            try
            {
                OwnerLevel level;
                if (args.GetEnumValueForArgument<OwnerLevel>("level", out level))
                    permissions = permissions.WithOwnerLevel(level);
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            // Filters are applied in the order client, target, priority, level. With appliesTo and
            // priority given, only permissions for that client with that priority are printed.
            foreach (var p in permissions)
            {
                Console.WriteLine(string.Format(" {0}", p.ToDecoratedString(netManager)));
            }
        }
    }
}
