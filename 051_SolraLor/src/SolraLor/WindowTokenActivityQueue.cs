/*
 * Defines the SHOW console command. It starts from every permission the permissions manager holds
 * and narrows that sequence with optional switches for the client it applies to, a target domain,
 * a priority and an ownership level. Each switch adds one filter on top of the earlier ones, so
 * giving several keeps only the permissions that match all of them. Any switch whose value cannot
 * be resolved or read prints a message and stops the command before anything is listed. The
 * remaining permissions are printed one per line.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal sealed class WindowTokenActivityQueue
    {
        private readonly DomainsManager domainsManager;
        private readonly PermissionsManager permissionsManager;

        internal WindowTokenActivityQueue(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase Command
        {
            get
            {
                return new Cmd("SHOW", "Show permissions.", ShowPermissions,
                            new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                            new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                            new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                            new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)")
                           );
            }
        }

        private void ShowPermissions(UserArgumentValues arguments)
        {
            // This starts from the whole collection, so with no switches given every permission is
            // listed.
            IEnumerable<Permission> filteredPermissions = permissionsManager.Permissions;
            if (arguments.GetValueForArgument("appliesTo", out string appliesTo))
            {
                // The client is resolved through the net table, while the target below is resolved
                // through the domains manager.
                var appliesToAddress = CoreComponentsImporter.NetTableProvider.NetTable.Resolve(appliesTo, Address.FullyMasked);
                if (appliesToAddress.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '" + appliesTo + "'");
                    return;
                }

                filteredPermissions = filteredPermissions.ApplyingTo(appliesToAddress);
            }

            if (arguments.GetValueForArgument("target", out string targetDomainAddress))
            {
                try
                {
                    // A failed target resolution surfaces either as an ArgumentException or as a
                    // fully masked address.
                    var target = domainsManager.Resolve(new DomainName(targetDomainAddress));
                    if (target.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '" + targetDomainAddress + "'");
                        return;
                    }
                    filteredPermissions = filteredPermissions.TargetingDomainsWithin(target);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '" + targetDomainAddress + "'");
                    return;
                }
            }

            try
            {
                // Any exception while reading or applying the priority becomes the Invalid
                // priority message. A missing switch simply leaves the sequence unfiltered.
                if (arguments.GetEnumValueForArgument("priority", out Priority priorityEnum))
                {
                    filteredPermissions = filteredPermissions.WithPriority(priorityEnum);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }

            try
            {
                // This is handled the same way as priority: a thrown error ends the command, and
                // an absent switch skips the filter.
                if (arguments.GetEnumValueForArgument("level", out OwnerLevel ownerLevel))
                {
                    filteredPermissions = filteredPermissions.WithOwnerLevel(ownerLevel);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }
            
            // Output lines are indented by one space, like the error messages above. An empty
            // result prints nothing at all.
            foreach (var permission in filteredPermissions)
            {
                Console.WriteLine(" " + permission.ToDecoratedString(DecoratedStringFlags.None));
            }
        }
    }
}
