/*
 * Provides the ADD, REMove and SHOW console commands for the permission database, each exported
 * through MEF as a PermissionsCommand. ADD and REMove resolve their client and target strings to
 * addresses through the DomainsManager, treat a fully masked address as unresolved, and pass the
 * addresses to the PermissionsManager, printing the Result it returns. SHOW reads the permission
 * list from the NetManager and narrows it step by step with each switch the user supplied, then
 * prints every remaining entry. All output goes to the console, and the handlers return nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Permissions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    [Export(typeof(PermissionsCommand))]
    sealed class AddPermissionCommand : PermissionsCommand
    {
        readonly DomainsManager m_domainsManager;
        readonly PermissionsManager m_permissions;

        [ImportingConstructor]
        AddPermissionCommand([Import] DomainsManager domainsManager, [Import] PermissionsManager permissions)
        {
            m_domainsManager = domainsManager;
            m_permissions = permissions;
        }

        public override CmdBase Cmd
        {
            get
            {
                // Four arguments are mandatory and control is optional, which Execute mirrors by
                // giving control a default instead of failing.
                return new Cmd("ADD", "Add a permission to the database.", Execute,
                               new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                               new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
                               new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                               new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                               new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'"));
            }
        }

        void Execute(UserArgumentValues args)
        {
            try
            {
                string domainStr;
                // The bool result is ignored, and the only resolution failure checked here is a
                // fully masked address from Resolve.
                args.GetValueForArgument("appliesTo", out domainStr);
                Address domain = m_domainsManager.Resolve(new DomainName(domainStr));
                // A fully masked address is treated as unresolved, so no permission is built for a
                // domain that did not resolve.
                if (domain.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '{0}'", domainStr);
                    return;
                }

                string targetStr;
                args.GetValueForArgument("target", out targetStr);
                Address target = m_domainsManager.Resolve(new DomainName(targetStr));
                if (target.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '{0}'", targetStr);
                    return;
                }

                Priority priority;
                // Priority and level must parse as enum values, and a false return stops the
                // command with a message before anything is registered.
                if (!args.GetEnumValueForArgument("priority", out priority))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }

                OwnerLevel level;
                if (!args.GetEnumValueForArgument("level", out level))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }

                ControlLevel control;
                // Unlike priority and level, a missing or unparsable control value does not fail
                // the command but falls back to Listener.
                if (!args.GetEnumValueForArgument("control", out control))
                {
                    control = ControlLevel.Listener;
                }

                // The constructor takes level before priority, the reverse of their order in the
                // argument list.
                var permission = new Permission(domain, target, level, priority, control);
                Result result = m_permissions.Register(permission);
                // Any Result other than Success is printed in its string form, so the manager's
                // outcome reaches the user.
                if (result == Result.Success)
                {
                    Console.WriteLine("Registered permission OK");
                }
                else
                {
                    Console.WriteLine("Failed to register permission: {0}", result);
                }
            }
            catch (Exception e)
            {
                // Exceptions from parsing, resolution or registration are reported by message
                // only, and nothing is registered after one.
                Console.WriteLine("Encountered an error adding permission: {0}", e.Message);
            }
        }
    }

    [Export(typeof(PermissionsCommand))]
    sealed class RemovePermissionCommand : PermissionsCommand
    {
        readonly DomainsManager m_domainsManager;
        readonly PermissionsManager m_permissions;

        [ImportingConstructor]
        internal RemovePermissionCommand([Import] DomainsManager domainsManager, [Import] PermissionsManager permissions)
        {
            m_domainsManager = domainsManager;
            m_permissions = permissions;
        }

        public override CmdBase Cmd
        {
            get
            {
                // Only appliesTo and target are taken, so a permission to remove is identified by
                // the client and target pair alone.
                return new Cmd("REMove", "Remove a permission from the database.", Execute,
                               new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                               new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"));
            }
        }

        void Execute(UserArgumentValues args)
        {
            try
            {
                string clientStr;
                args.GetValueForArgument("appliesTo", out clientStr);
                // Only the client is checked for a fully masked address, and the target address
                // from Resolve goes to Deregister as returned.
                Address client = m_domainsManager.Resolve(new DomainName(clientStr));
                if (client.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve client '{0}'", clientStr);
                    return;
                }

                string targetStr;
                args.GetValueForArgument("target", out targetStr);
                Address target = m_domainsManager.Resolve(new DomainName(targetStr));

                // Deregister's Result decides the message, and any value but Success is printed.
                Result result = m_permissions.Deregister(client, target);
                if (result == Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                }
                else
                {
                    Console.WriteLine("Failed to remove permission: {0}", result);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error removing permission: {0}", e.Message);
            }
        }
    }

    [Export(typeof(PermissionsCommand))]
    sealed class ShowPermissionsCommand : PermissionsCommand
    {
        readonly NetManager m_netManager;

        [ImportingConstructor]
        ShowPermissionsCommand([Import] NetManager netManager)
        {
            m_netManager = netManager;
        }

        public override CmdBase Cmd
        {
            get
            {
                // Every argument is a switch, so each filter is applied only when its switch is
                // given, and with none supplied every permission is listed.
                return new Cmd("SHOW", "Show permissions.", Execute,
                               new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                               new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                               new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                               new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)"));
            }
        }

        void Execute(UserArgumentValues args)
        {
            // Starts from the full permission sequence, and each supplied switch below replaces it
            // with a narrower one, so the filters combine as an AND.
            IEnumerable<Permission> permissions = m_netManager.Permissions.Permissions;

            string domainStr;
            if (args.GetValueForArgument("appliesTo", out domainStr))
            {
                // The client is resolved through NavigateCondition's
                // CleanMemoryAndDisconnectNetwork with Address.FullyMasked as the second argument,
                // unlike the target below, which goes through Domains.Resolve; a fully masked
                // result ends the command.
                Address client = m_netManager.NavigateCondition.CleanMemoryAndDisconnectNetwork(domainStr, Address.FullyMasked);
                if (client.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", domainStr);
                    return;
                }

                // Keeps only the permissions that ApplyingTo matches for this client.
                permissions = permissions.ApplyingTo(client);
            }

            string targetStr;
            if (args.GetValueForArgument("target", out targetStr))
            {
                // Here a target that cannot be resolved is detected by an ArgumentException or by
                // a masked address check.
                try
                {
                    Address target = m_netManager.Domains.Resolve(new DomainName(targetStr));
                    if (target.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '{0}'", targetStr);
                        return;
                    }
                    // Only the permissions that TargetingDomainsWithin keeps for the resolved
                    // target remain.
                    permissions = permissions.TargetingDomainsWithin(target);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", targetStr);
                    return;
                }
            }

            // A true return applies the priority filter and a false return skips it, while an
            // exception from the lookup is reported as an invalid priority and ends the command.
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

            // Handled the same way as priority: a false return skips the filter, and an exception
            // ends the command with a message.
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

            // Each remaining permission is printed through ToDecoratedString, which is passed the
            // NetManager.
            foreach (Permission permission in permissions)
            {
                Console.WriteLine(" {0}", permission.ToDecoratedString(m_netManager));
            }
        }

    }
}
