/*
 * Registers a SHOW console command that lists stored permissions, narrowed by any combination of
 * four switch filters. ShowPermissions starts from the full NetManager.Permissions sequence. For
 * each switch the user supplied, it reassigns the sequence to the result of a filter method
 * (ApplyingTo, TargetingDomainsWithin, WithPriority, WithOwnerLevel), so each supplied filter is
 * applied on top of the earlier ones. Each filter sits in its own block with its own error message
 * and early return. Only after all four blocks is the sequence enumerated, printing one decorated
 * permission per line.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    /// <summary>
    /// Adds a permission displayer to the <see cref="NetManager"/>.
    /// </summary>
    class PackageManager
    {
        readonly NetManager _netManager;

        internal PackageManager(NetManager netManager,
                                CmdLevel consoleInterpreter)
        {
            _netManager = netManager;

            // Every argument here is a switch, so SHOW with no switches reaches the loop with the
            // unfiltered sequence and lists all permissions. The long names must match the strings
            // read in ShowPermissions.
            consoleInterpreter.AddCmd(new Cmd("SHOW",
                                                             "Show permssions.",
                                                             ShowPermissions,
                                                             new Argument[]
                                                             {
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
                                                                                        "Level of ownership of the client (Guest or Owner)")
                                                             }));
        }

        void ShowPermissions(UserArgumentValues argsDB)
        {
            // Held as an IEnumerable so each filter below can be chained onto it by reassignment.
            IEnumerable<Permission> permissions = _netManager.Permissions;

            {
                string appliesToStr;
                if (argsDB.GetValueForArgument("appliesTo", out appliesToStr))
                {
                    // appliesTo goes through SaveClient.Resolve with Address.FullyMasked as the
                    // second argument. A fully masked result is treated as an unresolved name, and
                    // the command stops without listing anything.
                    Address appliesToAddress = _netManager.SaveClient.Resolve(appliesToStr, Address.FullyMasked);

                    if (appliesToAddress.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '{0}'", appliesToStr);
                        return;
                    }
                    
                    permissions = permissions.ApplyingTo(appliesToAddress);
                }
            }


            {
                string targetStr;
                if (argsDB.GetValueForArgument("target", out targetStr))
                {
                    // Here a bad target is detected by catching ArgumentException from DomainName
                    // or Resolve, not by checking for a masked address as the appliesTo block
                    // does.
                    try
                    {
                        Address targetAddress = _netManager.Resolve(new DomainName(targetStr));

                        permissions = permissions.TargetingDomainsWithin(targetAddress);
                    }
                    catch (ArgumentException)
                    {
                        Console.WriteLine(" Unable to resolve domain '{0}'", targetStr);
                        return;
                    }
                }
            }


            {
                // The bare catch turns any exception while parsing or filtering by priority into
                // "Invalid priority". Text that GetEnumValueForArgument simply rejects returns
                // false instead, and the priority filter is skipped with no message.
                try
                {
                    Priority priority;
                    if (argsDB.GetEnumValueForArgument("priority", out priority))
                        permissions = permissions.WithPriority(priority);
                }
                catch
                {
                    Console.WriteLine(" Invalid priority");
                    return;
                }
            }


            {
                // Same pattern as priority: an exception prints "Invalid ownership level" and
                // stops, while a false return just leaves the level filter off.
                try
                {
                    OwnerLevel ownerLevel;
                    if (argsDB.GetEnumValueForArgument("level", out ownerLevel))
                        permissions = permissions.WithOwnerLevel(ownerLevel);
                }
                catch
                {
                    Console.WriteLine(" Invalid ownership level");
                    return;
                }
            }
            

            // Each permission is decorated using the NetManager as network access and printed with
            // a one-space indent, matching the error lines above.
            foreach (Permission permission in permissions)
            {
                Console.WriteLine(" {0}",
                                  permission.ToDecoratedString(networkAccess: _netManager,
                                                               flags: DecoratedStringFlags.None));
            }

        }
    }
}
