/*
 * Implements the ADD console command, which turns user arguments into a permission and registers
 * it with the permissions manager. Execute resolves the applying and targeted domains to addresses
 * through the domains manager, then parses the priority, the ownership level and an optional
 * control level. It builds a Permission from these values and passes it to Register. A failed step
 * prints a message and returns before anything is registered, and any exception is caught and
 * reported instead of leaving Execute.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Permissions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    /// <summary>
    /// A command to add a permission to the permissions database.
    /// </summary>
    [Export(typeof(PermissionsCommand))]
    internal sealed class AddPermissionCommand : PermissionsCommand
    {
        /// <summary>
        /// The domains.
        /// </summary>
        private readonly DomainsManager domains;

        /// <summary>
        /// The permissions manager.
        /// </summary>
        private readonly PermissionsManager permissionsManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddPermissionCommand" /> class.
        /// </summary>
        /// <param name="domains">The domains manager.</param>
        /// <param name="permissionsManager">The permissions manager.</param>
        [ImportingConstructor]
        private AddPermissionCommand([Import] DomainsManager domains, [Import] PermissionsManager permissionsManager)
        {
            this.domains = domains;
            this.permissionsManager = permissionsManager;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public override CmdBase Cmd
        {
            get
            {
                // A new Cmd bound to Execute is built on every read of this property. The four
                // mandatory arguments must be given, while control may be left out and is then
                // defaulted in Execute.
                return new Cmd("ADD", "Add a permission to the database.", Execute,
                               new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                               new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
                               new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                               new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                               new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'"));
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void Execute(UserArgumentValues args)
        {
            try
            {
                string appliesTo;
                args.GetValueForArgument("appliesTo", out appliesTo);

                var address = this.domains.Resolve(new DomainName(appliesTo), IoStyle.EnGarde);
                // The code treats a fully masked address as an unresolved name and stops at once.
                // Both domains are therefore checked before any enum argument is parsed.
                if (address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '{0}'", appliesTo);
                    return;
                }

                string target;
                args.GetValueForArgument("target", out target);

                var targetAddress = this.domains.Resolve(new DomainName(target), IoStyle.EnGarde);
                if (targetAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '{0}'", target);
                    return;
                }

                Priority priority;
                // A false result is reported as an invalid priority and ends the command. Priority
                // is mandatory, so unlike control below it gets no default.
                if (!args.GetEnumValueForArgument<Priority>("priority", out priority))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }

                OwnerLevel level;
                if (!args.GetEnumValueForArgument<OwnerLevel>("level", out level))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }

                ControlLevel control;
                // Control is optional: if it is left out, or GetEnumValueForArgument otherwise
                // returns false, the permission is built as a listener. A command giving only the
                // four mandatory arguments therefore registers a listener permission.
                if (!args.GetEnumValueForArgument<ControlLevel>("control", out control))
                    control = ControlLevel.Listener;

                var permission = new Permission(address, targetAddress, level, priority, control);

                // Register reports its outcome as a Result. Only Success counts as registered, and
                // any other value is printed as the reason.
                var result = permissionsManager.Register(permission);

                if (result == Result.Success)
                    Console.WriteLine("Registered permission OK");
                else
                    Console.WriteLine("Failed to register permission: {0}", result);
            }
            catch (Exception e)
            {
                // Catching every exception keeps a bad argument or a failing manager call from
                // escaping the command; only the exception message is shown.
                Console.WriteLine("Encountered an error adding permission: {0}", e.Message);
            }
        }
    }
}
