/*
 * Handles the SHOW permissions command. It starts from every registered permission and narrows the
 * set with optional switch filters: applies-to domain, target domain, priority and ownership
 * level, applied in that order. Each filter is used only when its switch yields a value. An
 * unresolvable name or a failure while reading an enum switch prints a message and shows nothing.
 * Whatever remains is printed one permission per line, each line indented by a space.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Permissions;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Implementation of the 'SHOW' (permissions) command.
    /// </summary>
    internal sealed class PluginTreeSymbolSite
    {
        #region Public methods.

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domains">Parent domains manager.</param>
        /// <param name="permissionsManager">Parent permissions manager.</param>
        internal PluginTreeSymbolSite(DomainsManager domains, PermissionsManager permissionsManager)
        {
            _domains = domains;
            _permissionsManager = permissionsManager;
        }

        /// <summary>
        /// Gets the 'SHOW' command.
        /// </summary>
        internal CmdBase ChangeMemory => new Cmd
        (
            "SHOW", "Show permissions.", HandleShowCommand,
            new SwitchValueArgument
            (
                'c', "appliesTo",
                "Domain to which permissions apply {0}",
                "(numerical Host ID OR a name string)"
            ),
            new SwitchValueArgument
            (
                'd', "target",
                "Domain targeted by the permissions {0}",
                "(dot-separated, numerical address OR domain name)"
            ),
            new SwitchValueArgument
            (
                'p', "priority",
                "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"
            ),
            new SwitchValueArgument
            (
                'l', "level",
                "Level of ownership of the client (Guest or Owner)"
            )
        );

        #endregion

        #region Private methods.
        // Handles 'SHOW' command.
        private void HandleShowCommand(UserArgumentValues userArgumentValues)
        {
            // Each filter reassigns this sequence, so later filters narrow the result of earlier
            // ones; with no switches, every permission is shown.
            IEnumerable<Permission> permissions = _permissionsManager.Permissions;
            
            // Start by restricting according to domain (if any).
            if (userArgumentValues.GetValueForArgument("appliesTo", out string appliesTo))
            {
                // The applies-to name is resolved through the net table obtained from
                // CoreComponentsImporter, not through the domains manager used for the target. A
                // fully masked address means the name was not found.
                Address appliesToAddress = CoreComponentsImporter.NetTableProvider.NetTable.Resolve(appliesTo, Address.FullyMasked);

                if (appliesToAddress.IsFullyMasked)
                {
                    Console.WriteLine($" Unable to resolve domain '{appliesTo}'");
                    return;
                }

                // Keeps only the permissions that apply to the resolved address.
                permissions = permissions.ApplyingTo(appliesToAddress);
            }

            if (userArgumentValues.GetValueForArgument("target", out string target))
            {
                try
                {
                    // Target names go through DomainName and the domains manager. An
                    // ArgumentException from either is reported with the same message as a masked
                    // result.
                    var targetAddress = _domains.Resolve(new DomainName(target), new RoutingAssignerArgs.IoStyle());
                    if (targetAddress.IsFullyMasked)
                    {
                        Console.WriteLine($" Unable to resolve domain '{target}'");
                        return;
                    }

                    permissions = permissions.TargetingDomainsWithin(targetAddress);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine($" Unable to resolve domain '{target}'");
                    return;
                }
            }

            // Next restrict on priority.
            try
            {
                // A false return leaves the sequence unfiltered. Any exception while reading the
                // switch, of whatever type, is caught below and reported as an invalid priority.
                if (userArgumentValues.GetEnumValueForArgument("priority", out Priority priority))
                {
                    permissions = permissions.WithPriority(priority);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }

            // Finally restrict on ownership level.
            try
            {
                // Follows the same pattern as priority: a false return leaves the sequence as it
                // was, and any exception prints "Invalid ownership level".
                if (userArgumentValues.GetEnumValueForArgument("level", out OwnerLevel level))
                {
                    permissions = permissions.WithOwnerLevel(level);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            // All good now so display results.
            foreach (var permission in permissions)
            {
                // Permissions are printed with DecoratedStringFlags.None. If the filters leave
                // nothing, no line at all is printed, not even a "none found" notice.
                Console.WriteLine(" " + permission.ToDecoratedString(DecoratedStringFlags.None));
            }
        }

        #endregion

        #region Private data members.

        private readonly DomainsManager _domains;
        private readonly PermissionsManager _permissionsManager;

        #endregion
    }
}
