/*
 * Builds the console commands for adding, removing and listing I/O Net permissions. Each command
 * object keeps the shared DomainsManager and PermissionsManager and exposes a Command getter that
 * binds its private Execute handler to the argument definitions. Each handler reads the parsed
 * arguments and turns names into addresses, then either registers or deregisters a permission or
 * filters the manager's permission collection. PermissionCmds creates one of each and attaches
 * their commands to a single "Permission" level. Every outcome is reported by writing to the
 * console, not by returning a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    /// <summary>
    /// Contains CmdInterp <seealso cref="CmdBase"/> object that provides console interface for managing
    /// I/O Net Permissions. 
    /// </summary>
    internal sealed class AddPermissionCmd
    {
        /// <summary>
        /// Used only to resolve the appliesTo and target text into addresses before a permission is
        /// built.
        /// </summary>
        private readonly DomainsManager domainsBlock;
        private readonly PermissionsManager permissionsManager;

        internal AddPermissionCmd(DomainsManager domainsBlock, PermissionsManager permissionsManager)
        {
            this.domainsBlock = domainsBlock;
            this.permissionsManager = permissionsManager;
        }

        /// <summary>
        /// Gets a <seealso cref="CmdBase"/> object which is used to add a permission.
        /// </summary>
        internal CmdBase Command
        {
            get
            {
                // A new Cmd is built on every access. The argument names here must match the keys
                // Execute reads. The control argument is optional, and Execute falls back to
                // Listener when it yields no value.
                return new Cmd("ADD", "Add a permission to the database.", Execute,
                    new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                    new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
                    new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                    new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                    new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'"));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                string applies;
                args.GetValueForArgument("appliesTo", out applies);
                // A fully masked address is how a failed resolution is detected here. The handler
                // stops before reading any further arguments, so no permission is built around an
                // unresolved client.
                var clientAddress = domainsBlock.Resolve(new DomainName(applies));
                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '" + applies + "'");
                    return;
                }

                string target;
                args.GetValueForArgument("target", out target);
                var targetAddress = domainsBlock.Resolve(new DomainName(target));

                // The target gets the same fully-masked check as the client, so both ends must
                // resolve before the enum arguments are parsed.
                if (targetAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '" + target + "'");
                    return;
                }

                Priority priority;
                // A false result aborts the whole command, because priority is mandatory and has
                // no default.
                if (false == args.GetEnumValueForArgument<Priority>("priority", out priority))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }

                OwnerLevel ownership;
                if (false == args.GetEnumValueForArgument<OwnerLevel>("level", out ownership))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }

                ControlLevel control;
                // Any false result, including when the optional control argument is omitted, makes
                // the permission a listener instead of failing the command.
                if (false == args.GetEnumValueForArgument<ControlLevel>("control", out control))
                {
                    control = ControlLevel.Listener;
                }

                // The constructor takes ownership before priority, which is the reverse of the
                // order the command's arguments are declared in.
                var newPermission = new Permission(clientAddress, targetAddress, ownership, priority, control);
                var result = permissionsManager.Register(newPermission);
                if (result == Result.Success)
                {
                    Console.WriteLine("Registered permission OK");
                }
                else
                {
                    // A Result other than Success is printed by its ToString name, so the caller
                    // sees the manager's reason.
                    Console.WriteLine(String.Format("Failed to register permission: {0}", result.ToString()));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building a DomainName, resolving it, parsing the arguments or
                // registering end the command with a console message and do not propagate to the
                // interpreter.
                Console.WriteLine("Encountered an error adding permission: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Contains all of the Console interfaces for interacting with I/O Net Permissions
    /// via the Net Manager.
    /// </summary>
    internal class PermissionCmds
    {
        /// <summary>
        /// This parent level receives the three subcommands in the constructor and is handed out
        /// through the Cmd property.
        /// </summary>
        private readonly CmdLevel permissionLevel = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

        internal PermissionCmds(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            // Add a Permission
            AddPermissionCmd command = new AddPermissionCmd(domainsManager, permissionsManager);
            // Cmd here is this class's property, so each command is added to permissionLevel.
            Cmd.AddCmd(command.Command);

            // Remove a Permission
            RemovePermissionCmd remove = new RemovePermissionCmd(domainsManager, permissionsManager);
            Cmd.AddCmd(remove.Command);

            // List Permissions
            ShowPermissionsCmd list = new ShowPermissionsCmd(domainsManager, permissionsManager);
            Cmd.AddCmd(list.Command);
        }

        /// <summary>
        /// Gets the fully populated parent command level object.
        /// </summary>
        internal CmdLevel Cmd
        {
            get
            {
                return permissionLevel;
            }
        }
    }

    /// <summary>
    /// Contains a CmdInterp <seealso cref="CmdBase"/> object that provides console interface for
    /// deregistering I/O Net Prmissions.
    /// </summary>
    internal sealed class RemovePermissionCmd
    {
        private readonly DomainsManager domainsBlock;
        private readonly PermissionsManager permissionsManager;

        internal RemovePermissionCmd(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            this.domainsBlock = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        /// <summary>
        /// Gets a CmdInterp <seealso cref="CmdBase"/> object which allows for deregistering I/O Net
        /// Permissions.
        /// </summary>
        internal CmdBase Command
        {
            get
            {
                // Only the client and target are taken, because Deregister identifies a permission
                // by that address pair alone.
                return new Cmd("REMove", "Remove a permission from the database.", Execute,
                    new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                    new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                string applies;
                args.GetValueForArgument("appliesTo", out applies);
                // A client that resolves to a fully masked address stops the command before
                // Deregister is called.
                var clientAddress = domainsBlock.Resolve(new DomainName(applies));

                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine(string.Format("Unable to resolve client '{0}'", applies));
                    return;
                }

                string target;
                args.GetValueForArgument("target", out target);
                // The target address goes straight to Deregister without the fully-masked check
                // applied to the client, so the Result returned by the manager decides what is
                // printed.
                var targetAddress = domainsBlock.Resolve(new DomainName(target));

                var result = permissionsManager.Deregister(clientAddress, targetAddress);
                if (result == Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                }
                else
                {
                    Console.WriteLine(String.Format("Failed to remove permission: {0}", result.ToString()));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error removing permission: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Contains a CmdInterp <seealso cref="CmdBase"/> object that provides console interface for
    /// viewing I/O Net Permission Management.
    /// </summary>
    internal sealed class ShowPermissionsCmd
    {
        private readonly DomainsManager domainsManager;
        private readonly PermissionsManager permissionsManager;

        internal ShowPermissionsCmd(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        /// <summary>
        /// Gets a CmdInterp <seealso cref="CmdBase"/> object which allows for viewing I/O Net
        /// Permissions.
        /// </summary>
        internal CmdBase Command
        {
            get
            {
                // All four arguments are switch values, so each is optional and only the ones
                // supplied narrow the listing. For example, -c alone lists every permission for
                // that client.
                return new Cmd("SHOW", "Show permissions.", Execute,
                    new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                    new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                    new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                    new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)"));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // Starts from the full permission collection, and each supplied filter narrows the
            // previous result. With -c and -p together, only that client's permissions that also
            // have that priority remain. With no switches, every permission is listed.
            IEnumerable<Permission> selectedPermissions = permissionsManager.Permissions;

            string applies;
            if (args.GetValueForArgument("appliesTo", out applies))
            {
                // The client switch is resolved through the net table from CoreComponentsImporter,
                // not the domains manager, and Address.FullyMasked is passed so that the next
                // check can treat a fully masked result as failure.
                Address clientAddress = CoreComponentsImporter.NetTableProvider.NetTable.Resolve(applies, Address.FullyMasked);
                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '" + applies + "'");
                    return;
                }

                selectedPermissions = selectedPermissions.ApplyingTo(clientAddress);
            }

            string target;
            if (args.GetValueForArgument("target", out target))
            {
                // An ArgumentException raised while building or resolving the target name is
                // reported the same way as a fully masked result.
                try
                {
                    Address targetAddress = domainsManager.Resolve(new DomainName(target));
                    if (targetAddress.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '" + target + "'");
                        return;
                    }
                    selectedPermissions = selectedPermissions.TargetingDomainsWithin(targetAddress);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '" + target + "'");
                    return;
                }
            }

            // A false return only means no priority filter is applied. An exception during parsing
            // is reported as an invalid priority and ends the command.
            try 
	        {
                Priority priority;
                if (args.GetEnumValueForArgument<Priority>("priority", out priority))
                {
                    selectedPermissions = selectedPermissions.WithPriority(priority);
                }
            }
            catch 
            {
                Console.WriteLine(" Invalid priority");
                return;
            }

            // Same pattern as the priority switch: a missing level leaves the listing unfiltered,
            // and a thrown exception ends the command.
            try
            {
                OwnerLevel ownership;
                if (args.GetEnumValueForArgument<OwnerLevel>("level", out ownership))
                {
                    selectedPermissions = selectedPermissions.WithOwnerLevel(ownership);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            // Each remaining permission is printed on its own line with a leading space and
            // without decoration flags. An empty selection prints nothing.
            foreach (var permission in selectedPermissions)
            {
                Console.WriteLine(" " + permission.ToDecoratedString(DecoratedStringFlags.None));
            }
        }
    }
}
