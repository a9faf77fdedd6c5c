/*
 * Provides the SHOW command, which prints permissions from the PermissionsManager narrowed by up
 * to four optional switches. OnShow starts from the full Permissions sequence and chains one more
 * filter for each switch present, in this order: client, target domain, priority, owner level.
 * Each switch therefore narrows whatever the earlier ones left. A value that fails to resolve or
 * parse prints a message and returns before anything is listed.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Permissions;
    using PRIRORA.NetworkTypes.RoutingAssignerArgs;

    internal sealed class OutlineService
    {
        private readonly DomainsManager domainManager;
        private readonly PermissionsManager permissionManager;

        internal OutlineService(DomainsManager domainManager, PermissionsManager permissionManager)
        {
            this.domainManager = domainManager;
            this.permissionManager = permissionManager;
        }

        internal CmdBase Show
        {
            get
            {
                return new Cmd(
                    "SHOW",
                    "Show permissions.",
                    this.OnShow,
                    new SwitchValueArgument(
                        'c',
                        "appliesTo",
                        "Domain to which permissions apply {0}",
                        "(numerical Host ID OR a name string)"),
                    new SwitchValueArgument(
                        'd',
                        "target",
                        "Domain targeted by the permissions {0}",
                        "(dot-separated, numerical address OR domain name)"),
                    new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                    new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)"));
            }
        }

        private void OnShow(UserArgumentValues args)
        {
            // Because the list starts from every permission, running the command with no switches
            // lists them all.
            IEnumerable<Permission> permissions = this.permissionManager.Permissions;

            string client;
            if (args.GetValueForArgument("appliesTo", out client))
            {
                // The client is resolved through the NetTable of CoreComponentsImporter rather
                // than the DomainsManager used for the target, with Address.FullyMasked as its
                // second argument. A fully masked result is treated as not found.
                Address resolvedClient = CoreComponentsImporter.NetTableProvider.NetTable.Resolve(client, Address.FullyMasked);
                if (resolvedClient.IsFullyMasked)
                {
                    Console.WriteLine(string.Format(" Unable to resolve domain '{0}'", client));
                    return;
                }

                permissions = permissions.ApplyingTo(resolvedClient);
            }

            string targetDomain;
            if (args.GetValueForArgument("target", out targetDomain))
            {
                // A fully masked address and an ArgumentException from resolving both print the
                // same message, so the user sees one error for either case.
                try
                {
                    var resolvedTarget = this.domainManager.Resolve(new DomainName(targetDomain), IoStyle.Invariant);
                    if (resolvedTarget.IsFullyMasked)
                    {
                        Console.WriteLine(string.Format(" Unable to resolve domain '{0}'", targetDomain));
                        return;
                    }
                    permissions = permissions.TargetingDomainsWithin(resolvedTarget);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(string.Format(" Unable to resolve domain '{0}'", targetDomain));
                    return;
                }
            }

            // The bare catch turns any exception from reading or applying the priority into
            // "Invalid priority" and stops the listing.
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

            try
            {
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

            // Each remaining permission is printed with a leading space, formatted by
            // ToDecoratedString with NetManager.Instance and no flags. If the filters leave none,
            // nothing at all is printed.
            foreach (Permission permission in permissions)
            {
                Console.WriteLine(string.Format(" {0}", permission.ToDecoratedString(NetManager.Instance, DecoratedStringFlags.None)));
            }
        }
    }
}
