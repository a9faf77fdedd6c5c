/*
 * Builds the ADD console command and, when it runs, turns its text arguments into a Permission and
 * registers it with the permissions manager. Reading ADD_CMD creates a new command object bound to
 * AddPermission. That method resolves both domains through the domains manager and parses
 * priority, ownership level and the optional control level. It stops at the first value that fails
 * and prints why. Every failure ends in a console message, including an exception thrown while
 * resolving or registering.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal sealed class AddPermissionCommand
    {
        private readonly DomainsManager m_domainsManager;
        private readonly PermissionsManager m_permManager;

        internal AddPermissionCommand(DomainsManager domainsManager, PermissionsManager permManager)
        {
            m_domainsManager = domainsManager;
            m_permManager = permManager;
        }

        /// <summary>
        /// The argument names declared here are the keys AddPermission reads back, so a name
        /// changed in one place must also change in the other.
        /// </summary>
        internal CmdBase ADD_CMD
        {
            get
            {
                return new Cmd("ADD", "Add a permission to the database.", AddPermission,
                               new MandatoryArgument("appliesTo",
                                                     "Domain to which the permission applies {0}",
                                                     "(numerical Host ID OR a name string)"),
                               new MandatoryArgument("target",
                                                     "Domain targeted by the permission {0}",
                                                     "(dot-separated, numerical address OR domain name)"),
                               new MandatoryArgument("priority",
                                                     "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                               new MandatoryArgument("level",
                                                     "Level of ownership of the client ('guest' or 'owner')"),
                               new OptionalArgument("control",
                                                    "Level of control that client has ('listener' or 'controller'"));
            }
        }

        private void AddPermission(UserArgumentValues args)
        {
            try
            {
                string appliesToStr;
                args.GetValueForArgument("appliesTo", out appliesToStr);
                Address appliesTo = m_domainsManager.Resolve(new DomainName(appliesToStr));
                // A fully masked address is treated as a failed resolution, so the command stops
                // before the target is even read.
                if (appliesTo.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '" + appliesToStr + "'");
                    return;
                }

                string targetStr;
                args.GetValueForArgument("target", out targetStr);
                Address target = m_domainsManager.Resolve(new DomainName(targetStr));
                if (target.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '" + targetStr + "'");
                    return;
                }

                Priority priority;
                // A false result is reported as an invalid priority, and nothing is registered.
                if (!args.GetEnumValueForArgument("priority", out priority))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }

                OwnerLevel ownerLevel;
                if (!args.GetEnumValueForArgument("level", out ownerLevel))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }

                ControlLevel control;
                // Control is optional: any false result falls back to Listener, so this argument
                // never makes the command fail.
                if (!args.GetEnumValueForArgument("control", out control))
                {
                    control = ControlLevel.Listener;
                }

                // The constructor takes the ownership level before the priority, which is the
                // reverse of the command's argument order.
                var permission = new Permission(appliesTo, target, ownerLevel, priority, control);
                var result = m_permManager.Register(permission);
                // Any result other than Success is printed by its name through the {0}
                // placeholder.
                if (result == PRIRORA.SolraLor.Permissions.Result.Success)
                {
                    Console.WriteLine("Registered permission OK");
                    return;
                }

                Console.WriteLine("Failed to register permission: {0}", result);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error adding permission: " + e.Message);
            }
        }
    }
}
