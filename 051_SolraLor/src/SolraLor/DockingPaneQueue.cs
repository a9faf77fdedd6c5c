using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using System;
using System.Collections.Generic;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SolraLor
{

    /// <summary>
    /// Provides a command for adding a permission to the access control list.
    /// </summary>
    internal sealed class DockingPaneQueue
    {
        /// <summary>
        /// The domain registry interrogated by the command provided.
        /// </summary>
        private readonly DomainsManager domains;

        /// <summary>
        /// The access control list to be acted on by the command.
        /// </summary>
        private readonly PermissionsManager permissions;

        /// <summary>
        /// Initialises a provider of a command for adding to access control lists.
        /// </summary>
        /// <param name="domainRegistry">
        /// The domain registry to be interrogated by the command.
        /// </param>
        /// <param name="permissionRegistry">
        /// The access control list to be acted on by the command provided.
        /// </param>
        internal DockingPaneQueue(DomainsManager domainRegistry, PermissionsManager permissionRegistry)
        {

            domains = domainRegistry;
            permissions = permissionRegistry;

        }

        /// <summary>
        /// Provides the definition for command for adding a permission to the access control list.
        /// </summary>
        internal CmdBase UncheckGroup
        {

            get
            {

                return new Cmd
                (
                    "ADD",
                    "Add a permission to the database.",
                    addPermission,
                    new MandatoryArgument
                    (
                        "appliesTo",
                        "Domain to which the permission applies {0}",
                        "(numerical Host ID OR a name string)"
                    ),
                    new MandatoryArgument
                    (
                        "target",
                        "Domain targeted by the permission {0}",
                        "(dot-separated, numerical address OR domain name)"
                    ),
                    new MandatoryArgument
                    (
                        "priority",
                        "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"
                    ),
                    new MandatoryArgument
                    (
                        "level",
                        "Level of ownership of the client ('guest' or 'owner')"
                    ),
                    new OptionalArgument
                    (
                        "control",
                        "Level of control that client has ('listener' or 'controller'"
                    )

                );

            }

        }

        /// <summary>
        /// Adds a permission to the access control list.
        /// </summary>
        /// <param name="args">
        /// Arguments passed to the command.
        /// </param>
        private void addPermission(UserArgumentValues args)
        {

            try
            {

                string appliesToString;
                // The return value is ignored because the interpreter enforces mandatory
                // arguments.
                args.GetValueForArgument("appliesTo", out appliesToString);

                // Resolution gives a fully masked address when it fails, and that is checked for
                // below instead of relying on an exception.
                Address appliesTo = domains.Resolve(new DomainName(appliesToString), default(IoStyle));

                if (appliesTo.IsFullyMasked)
                {

                    Console.WriteLine("Unable to resolve domain '" + appliesToString + "'");

                    return;
                }

                string targetString;
                args.GetValueForArgument("target", out targetString);

                Address target = domains.Resolve(new DomainName(targetString), default(IoStyle));

                if (target.IsFullyMasked)
                {

                    Console.WriteLine("Unable to resolve target '" + targetString + "'");

                    return;
                }

                if (!args.GetEnumValueForArgument<Priority>("priority", out Priority priority))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }

                if (!args.GetEnumValueForArgument<OwnerLevel>("level", out OwnerLevel ownerLevel))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }

                // The control argument is optional, so a missing or unparseable value both fall
                // back to Listener without a message.
                if (!args.GetEnumValueForArgument<ControlLevel>("control", out ControlLevel controlLevel))
                {
                    controlLevel = ControlLevel.Listener;
                }

                Permission permission = new Permission(appliesTo, target, ownerLevel, priority, controlLevel);

                // Any result other than Success is printed through its enum name, so the user can
                // see the reason.
                Result result = permissions.Register(permission);

                if (result == Result.Success)
                {
                    Console.WriteLine("Registered permission OK");
                }
                else
                {
                    Console.WriteLine(string.Format("Failed to register permission: {0}", result));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error adding permission: " + e.Message);
            }

        }

    }

    /// <summary>
    /// Provides the tree of commands related to access control.
    /// </summary>
    internal class ConditionQueue
    {

        /// <summary>
        /// The command level encompassing commands for dealing with permissions.
        /// </summary>
        private readonly CmdLevel permissionLevel = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

        /// <summary>
        /// Initialises a tree of commands for manipulating access control lists.
        /// </summary>
        /// <param name="domainRegistry">
        /// Domain registry to be interrogated by the commands.
        /// </param>
        /// <param name="permissionRegistry">
        /// Access control list to be acted on by the commands.
        /// </param>
        internal ConditionQueue(DomainsManager domainRegistry, PermissionsManager permissionRegistry)
        {

            // Add, remove and show share the same domain registry and permission list, so changes
            // made by one are visible to the others.
            DockingPaneQueue addProvider = new DockingPaneQueue(domainRegistry, permissionRegistry);

            Cmd.AddCmd(addProvider.UncheckGroup);

            XmlFileAttribute removeProvider = new XmlFileAttribute(domainRegistry, permissionRegistry);

            Cmd.AddCmd(removeProvider.UncheckGroup);

            ReferenceProvider showProvider = new ReferenceProvider(domainRegistry, permissionRegistry);

            Cmd.AddCmd(showProvider.UncheckGroup);

        }

        /// <summary>
        /// Retrieves the command level encompassing commands for dealing with permissions.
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
    /// Provides a command for removing a permission from the access control list.
    /// </summary>
    internal sealed class XmlFileAttribute
    {
        /// <summary>
        /// The domain registry interrogated by the command provided.
        /// </summary>
        private readonly DomainsManager domains;

        /// <summary>
        /// The access control list to be acted on by the command.
        /// </summary>
        private readonly PermissionsManager permissions;

        /// <summary>
        /// Initialises a provider of a command for removing from access control lists.
        /// </summary>
        /// <param name="domainRegistry">
        /// The domain registry to be interrogated by the command.
        /// </param>
        /// <param name="permissionRegistry">
        /// The access control list to be acted on by the command provided.
        /// </param>
        internal XmlFileAttribute(DomainsManager domainRegistry, PermissionsManager permissionRegistry)
        {

            domains = domainRegistry;
            permissions = permissionRegistry;

        }

        /// <summary>
        /// Provides the definition for command for removing a permission from the access control list.
        /// </summary>
        internal CmdBase UncheckGroup
        {

            get
            {

                return new Cmd
                (
                    "REMove",
                    "Remove a permission from the database.",
                    removePermission,
                    new MandatoryArgument
                    (
                        "appliesTo",
                        "Client to which the permission applies {0}",
                        "(numerical Host ID OR a name string)"
                    ),
                    new MandatoryArgument
                    (
                        "target",
                        "Domain targeted by the permission {0}",
                        "(dot-separated, numerical address OR domain name)"
                    )

                );

            }

        }

        /// <summary>
        /// Removes a permission from the access control list.
        /// </summary>
        /// <param name="args">
        /// Arguments passed to the command.
        /// </param>
        private void removePermission(UserArgumentValues args)
        {

            try
            {

                string appliesToString;
                args.GetValueForArgument("appliesTo", out appliesToString);

                Address appliesTo = domains.Resolve(new DomainName(appliesToString), default(IoStyle));

                if (appliesTo.IsFullyMasked)
                {

                    Console.WriteLine(string.Format("Unable to resolve client '{0}'", appliesToString));

                    return;
                }

                string targetString;
                args.GetValueForArgument("target", out targetString);

                // Unlike in addPermission, the target is not checked for a fully masked address. A
                // failed resolution reaches Deregister, and its Result is reported.
                Address target = domains.Resolve(new DomainName(targetString), default(IoStyle));

                Result result = permissions.Deregister(appliesTo, target);

                if (result == Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                }
                else
                {
                    Console.WriteLine(string.Format("Failed to remove permission: {0}", result));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error removing permission: " + e.Message);
            }

        }

    }

    /// <summary>
    /// Provides commands to query contents and status of access control lists.
    /// </summary>
    internal sealed class ReferenceProvider
    {

        /// <summary>
        /// Domain registry to be interrogated by the commands provided.
        /// </summary>
        private readonly DomainsManager domains;

        /// <summary>
        /// Access control list to be queried by the commands provided.
        /// </summary>
        private readonly PermissionsManager permissions;

        /// <summary>
        /// Initialises a provider of commands for enquiring about an access control list.
        /// </summary>
        /// <param name="domainRegistry">
        /// Domain registry to be acted on by commands provided.
        /// </param>
        /// <param name="permissionRegistry">
        /// Access control list to be enquired by commands.
        /// </param>
        internal ReferenceProvider(DomainsManager domainRegistry, PermissionsManager permissionRegistry)
        {
            domains = domainRegistry;
            permissions = permissionRegistry;
        }

        /// <summary>
        /// Defines command for displaying permissions in the access control list.
        /// </summary>
        internal CmdBase UncheckGroup
        {

            get
            {

                return new Cmd
                (
                    "SHOW",
                    "Show permissions.",
                    showPermissions,
                    new SwitchValueArgument
                    (
                        'c',
                        "appliesTo",
                        "Domain to which permissions apply {0}",
                        "(numerical Host ID OR a name string)"
                    ),
                    new SwitchValueArgument
                    (
                        'd',
                        "target",
                        "Domain targeted by the permissions {0}",
                        "(dot-separated, numerical address OR domain name)"
                    ),
                    new SwitchValueArgument
                    (
                        'p',
                        "priority",
                        "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"
                    ),
                    new SwitchValueArgument
                    (
                        'l',
                        "level",
                        "Level of ownership of the client (Guest or Owner)"
                    )
                );

            }

        }

        /// <summary>
        /// Lists permissions matching the filters given.
        /// </summary>
        /// <param name="args">
        /// Arguments passed to the command.
        /// </param>
        private void showPermissions(UserArgumentValues args)
        {


            // The filters below compose lazily, so nothing is enumerated until the final loop.
            // With no filters, every permission is listed.
            IEnumerable<Permission> list = permissions.Permissions;

            if (args.GetValueForArgument("appliesTo", out string appliesToString))
            {

                // This resolves through the global net table, not the domain registry, and uses
                // FullyMasked as its fallback, which the check below relies on.
                Address appliesTo = CoreComponentsImporter.NetTableProvider.NetTable.Resolve(appliesToString, Address.FullyMasked);

                if (appliesTo.IsFullyMasked)
                {

                    Console.WriteLine(" Unable to resolve domain '" + appliesToString + "'");

                    return;
                }

                list = list.ApplyingTo(appliesTo);

            }

            if (args.GetValueForArgument("target", out string targetString))
            {

                // Target resolution signals failure with a fully masked address, as for the client,
                // and an ArgumentException is also reported as a failure.
                try
                {

                    Address target = domains.Resolve(new DomainName(targetString), default(IoStyle));

                    if (target.IsFullyMasked)
                    {

                        Console.WriteLine(" Unable to resolve domain '" + targetString + "'");

                        return;
                    }

                    list = list.TargetingDomainsWithin(target);

                }
                catch (ArgumentException)
                {

                    Console.WriteLine(" Unable to resolve domain '" + targetString + "'");

                    return;

                }

           }

            try
            {

                // A false return means the switch is absent, so no filter is applied. A bad value
                // is expected to throw, and that is reported as invalid.
                if (args.GetEnumValueForArgument<Priority>("priority", out Priority priority))
                {

                    list = list.WithPriority(priority);

                }

            }
            catch
            {

                Console.WriteLine(" Invalid priority");

                return;

            }

            try
            {

                if (args.GetEnumValueForArgument<OwnerLevel>("level", out OwnerLevel ownerLevel))
                {

                    list = list.WithOwnerLevel(ownerLevel);

                }

            }
            catch
            {

                Console.WriteLine(" Invalid ownership level");

                return;

            }

            foreach (Permission permission in list)
            {

                // Each line is indented by one space to match the error messages printed above.
                Console.WriteLine(" " + permission.ToDecoratedString(DecoratedStringFlags.None));

            }

        }

    }
}
