/*
 * Provides the SHOW command, which prints the registered permissions narrowed by whichever of four
 * optional switches are given. The filters apply one after another to the same sequence, so giving
 * both a client and a priority keeps only permissions that match both. An argument that cannot be
 * resolved or parsed prints a message, and then nothing is listed. Each remaining permission is
 * printed on its own line in decorated form, indented by one space.
 */
using System;
using System.Collections.Generic;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal sealed class ShowPermissionsCommand
    {
        private readonly DomainsManager m_domainsManager;
        private readonly PermissionsManager m_permManager;

        internal ShowPermissionsCommand(DomainsManager domainsManager, PermissionsManager permManager)
        {
            m_domainsManager = domainsManager;
            m_permManager = permManager;
        }

        internal CmdBase SHOW_CMD
        {
            get
            {
                return new Cmd("SHOW", "Show permissions.", ShowPermissions,
                               new SwitchValueArgument('c',
                                                       "appliesTo",
                                                       "Domain to which permissions apply {0}",
                                                       "(numerical Host ID OR a name string)"),
                               new SwitchValueArgument('d',
                                                       "target",
                                                       "Domain targeted by the permissions {0}",
                                                       "(dot-separated, numerical address OR domain name)"),
                               new SwitchValueArgument('p',
                                                       "priority",
                                                       "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                               new SwitchValueArgument('l',
                                                       "level",
                                                       "Level of ownership of the client (Guest or Owner)"));
            }
        }

        private void ShowPermissions(UserArgumentValues args)
        {
            // This starts as the full set, and each filter below that applies replaces it with a
            // narrower sequence.
            IEnumerable<Permission> permissions = m_permManager.Permissions;

            string appliesToStr;
            if (args.GetValueForArgument("appliesTo", out appliesToStr))
            {
                // The client is resolved through the net table reached via CoreComponentsImporter,
                // not through the domains manager held by this class; the target below uses the
                // domains manager.
                var targetDomain = PRIRORA.SolraLor.CoreComponentsImporter.NetTableProvider.NetTable.Resolve(appliesToStr, PRIRORA.SolraLor.Address.FullyMasked);
                if (targetDomain.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '" + appliesToStr + "'");
                    return;
                }

                permissions = permissions.ApplyingTo(targetDomain);
            }

            string targetStr;
            if (args.GetValueForArgument("target", out targetStr))
            {
                // Only ArgumentException from resolving the target is caught and reported as
                // unresolved. Other exceptions propagate, because this method has no outer try.
                try
                {
                    var targetDomain = m_domainsManager.Resolve(new DomainName(targetStr));
                    if (targetDomain.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '" + targetStr + "'");
                        return;
                    }
                    permissions = permissions.TargetingDomainsWithin(targetDomain);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '" + targetStr + "'");
                    return;
                }
            }

            // The priority and level blocks catch every exception and report it as an invalid
            // value. A false return just skips that filter, so the list is not narrowed by it.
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

            // When no permission passes the filters, nothing is printed, not even a message.
            foreach (var permission in permissions)
            {
                Console.WriteLine(" " + permission.ToDecoratedString(NetManager.Instance, DecoratedStringFlags.None));
            }
        }
    }
}
