/*
 * Provides the SHOW command, which starts from all permissions in the PermissionsManager and
 * narrows them with up to four optional switches: the host the permissions apply to, the targeted
 * domain, priority and owner level. Each filter is applied only when its switch has a value, so
 * the filters combine, and with no switches every permission is printed. A value that cannot be
 * resolved or parsed prints a message and ends the command without listing anything.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal sealed class StoresCommandTree
    {
        private readonly DomainsManager domainManager;
        private readonly PermissionsManager permissionsManager;

        internal StoresCommandTree(
            DomainsManager domainManager,
            PermissionsManager permissionsManager)
        {
            this.domainManager = domainManager;
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase ShowCmd
        {
            get
            {
                return
                    new Cmd(
                        "SHOW",
                        "Show permissions.",
                        ShowPermissions,
                        new SwitchValueArgument(
                            'c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                        new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                        new SwitchValueArgument(
                            'p',
                            "priority",
                            "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                        new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)"));
            }
        }

        private void ShowPermissions(UserArgumentValues userArgs)
        {
            // Each switch that is present replaces this sequence with a further-filtered one, in
            // the order applied below.
            IEnumerable<Permission> permissions = permissionsManager.Permissions;

            if (userArgs.GetValueForArgument("appliesTo", out var targetStr))
            {
                // The appliesTo value is resolved against the global net table with
                // Address.FullyMasked passed in, and a fully masked result is treated as
                // unresolved.
                var address
                    = PRIRORA.SolraLor.CoreComponentsImporter.NetTableProvider.NetTable.Resolve(targetStr, Address.FullyMasked);
                if (address.IsFullyMasked)
                {
                    Console.WriteLine(string.Format(" Unable to resolve domain '{0}'", targetStr));
                    return;
                }

                permissions = permissions.ApplyingTo(address);
            }

            if (userArgs.GetValueForArgument("target", out var domainStr))
            {
                // A fully masked domain and an ArgumentException thrown by the DomainName
                // constructor or by Resolve both produce the same "unable to resolve" message.
                try
                {
                    var domain
                        = domainManager.Resolve(new DomainName(domainStr), RoutingAssignerArgs.IoStyle.Default);
                    if (domain.IsFullyMasked)
                    {
                        Console.WriteLine(string.Format(" Unable to resolve domain '{0}'", domainStr));
                        return;
                    }
                    permissions = permissions.TargetingDomainsWithin(domain);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(string.Format(" Unable to resolve domain '{0}'", domainStr));
                    return;
                }
            }

            // An absent switch returns false and leaves the list unfiltered. Any exception thrown
            // while reading or applying the value is reported as an invalid priority.
            try
            {
                if (userArgs.GetEnumValueForArgument("priority", out Priority priority))
                {
                    permissions = permissions.WithPriority(priority);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }

            // Same pattern for owner level: any exception is reported as an invalid ownership
            // level and stops the command.
            try
            {
                if (userArgs.GetEnumValueForArgument("level", out OwnerLevel ownerLevel))
                {
                    permissions = permissions.WithOwnerLevel(ownerLevel);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            foreach (var p in permissions)
            {
                // Each permission is printed indented by one space, decorated through
                // NetManager.Instance with no extra flags.
                Console.WriteLine(string.Format(" {0}", p.ToDecoratedString(NetManager.Instance, DecoratedStringFlags.None)));
            }
        }
    }
}
