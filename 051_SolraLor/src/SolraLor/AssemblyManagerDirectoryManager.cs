/*
 * Builds the permission SHOW command, which prints every registered permission that matches up to
 * four optional filters. The handler starts from the permissions manager's full sequence and
 * narrows it with one filter per supplied switch, in this order: applies-to, target, priority,
 * level. It prints the results only at the end. A filter value that fails to resolve or parse
 * prints a message and ends the command without listing anything.
 */
using System;
using System.Collections.Generic;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    internal sealed class AssemblyManagerDirectoryManager
    {
        private readonly DomainsManager domainsManager;
        private readonly PermissionsManager permissionsManager;

        internal AssemblyManagerDirectoryManager(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase ConnectToolbox
        {
            get
            {
                return new Cmd("SHOW",
                               "Show permissions.",
                               ShowPermissions,
                               new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                               new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                               new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                               new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)")
                            );
            }
        }

        /// <summary>
        /// When no switches are given, the whole permission collection is printed unfiltered.
        /// </summary>
        private void ShowPermissions(UserArgumentValues args)
        {
            IEnumerable<Permission> permissions = permissionsManager.Permissions;
            string applyingToString, targetString;

            if (args.GetValueForArgument("appliesTo", out applyingToString))
            {
                // FullyMasked is passed as the fallback to the global net table's Resolve, so a
                // fully masked result is read as failure to resolve.
                var applyingTo = CoreComponentsImporter.NetTableProvider.NetTable.Resolve(applyingToString, Address.FullyMasked);

                if (applyingTo.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '" + applyingToString + "'");
                    return;
                }

                permissions = permissions.ApplyingTo(applyingTo);
            }

            if (args.GetValueForArgument("target", out targetString))
            {
                // The target is resolved by domain name through the domains manager rather than
                // the net table; an ArgumentException from building or resolving the name is
                // reported the same way as a name that resolves to a fully masked address.
                try
                {
                    var target = domainsManager.Resolve(new DomainName(targetString), IoStyle.ByName);
                    if (target.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '" + targetString + "'");
                        return;
                    }
                    permissions = permissions.TargetingDomainsWithin(target);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '" + targetString + "'");
                    return;
                }
            }

            // The bare catch turns any exception thrown while reading or applying the priority
            // into "Invalid priority"; a missing switch simply skips this filter.
            try
            {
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

            // Same pattern as priority: any exception becomes "Invalid ownership level", and a
            // missing switch leaves the sequence unfiltered.
            try
            {
                OwnerLevel ownerLevel;
                if (args.GetEnumValueForArgument("level", out ownerLevel))
                {
                    permissions = permissions.WithOwnerLevel(ownerLevel);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            // Each remaining permission is printed on its own indented line, with no decoration
            // flags.
            foreach (Permission permission in permissions)
            {
                Console.WriteLine(" " + permission.ToDecoratedString(DecoratedStringFlags.None));
            }
        }
    }
}
