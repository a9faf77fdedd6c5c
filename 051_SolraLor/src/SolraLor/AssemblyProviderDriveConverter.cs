/*
 * Implements the permission SHOW command, which lists registered permissions narrowed by any of
 * four optional filters. ShowPermissions starts from every permission held by the permissions
 * manager and applies each supplied filter in turn: the client domain, the target domain, the
 * priority, then the ownership level. A filter that cannot be resolved or parsed prints a message
 * and ends the command without listing anything. Otherwise each remaining permission is printed on
 * its own line.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.CoreComponentsImporter;

namespace SolraLor
{
    internal sealed class AssemblyProviderDriveConverter
    {
        private readonly DomainsManager _domainsManager;
        private readonly PermissionsManager _pm;

        internal AssemblyProviderDriveConverter(DomainsManager domainsManager, PermissionsManager pm)
        {
            _domainsManager = domainsManager;
            _pm = pm;
        }

        /// <summary>
        /// A new Cmd is built on every read. All four arguments are switches with values, so any
        /// combination is accepted, including none, and an omitted switch leaves that filter out.
        /// </summary>
        internal CmdBase CheckComponent
        {
            get
            {
                return new Cmd("SHOW", "Show permissions.", ShowPermissions,
                               new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                               new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                               new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                               new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)"));
            }
        }

        private void ShowPermissions(UserArgumentValues arguments)
        {
            IEnumerable<Permission> allPermissions = _pm.Permissions;

            string appliesTo;
            if (arguments.GetValueForArgument("appliesTo", out appliesTo))
            {
                // Resolution goes through the net table with Address.FullyMasked as the fallback,
                // so a fully masked result is how an unknown name or ID shows up here.
                var appliesToAddress = NetTableProvider.NetTable.Resolve(appliesTo, Address.FullyMasked);

                if (appliesToAddress.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '" + appliesTo + "'");
                    return;
                }

                allPermissions = allPermissions.ApplyingTo(appliesToAddress);
            }

            string target;
            if (arguments.GetValueForArgument("target", out target))
            {
                // An unresolvable target raises ArgumentException here or returns a masked
                // address.
                try
                {
                    var targetAddress = _domainsManager.Resolve(new DomainName(target));
                    if (targetAddress.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '" + target + "'");
                        return;
                    }
                    allPermissions = allPermissions.TargetingDomainsWithin(targetAddress);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '" + target + "'");
                    return;
                }
            }

            // An unparsable priority is expected to throw, and the bare catch turns any exception
            // into a message and stops the command. An absent switch returns false and leaves the
            // list unfiltered.
            try
            {
                Priority priority;
                if (arguments.GetEnumValueForArgument("priority", out priority))
                {
                    allPermissions = allPermissions.WithPriority(priority);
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
                if (arguments.GetEnumValueForArgument("level", out level))
                {
                    allPermissions = allPermissions.WithOwnerLevel(level);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            // When nothing matches, nothing is printed, not even a heading.
            foreach (var permission in allPermissions)
            {
                Console.WriteLine(" " + permission.ToDecoratedString(DecoratedStringFlags.None));
            }
        }
    }
}
