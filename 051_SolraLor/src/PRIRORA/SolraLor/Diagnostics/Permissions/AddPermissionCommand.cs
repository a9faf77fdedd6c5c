/*
 * Registers the ADD console command, which builds a Permission from five user arguments and stores
 * it through the permissions manager. MEF supplies both managers through the importing
 * constructor, and Cmd binds AddPermission as the handler. AddPermission resolves both domains and
 * then reads the enum arguments in order. It stops at the first failure and prints a message
 * instead of throwing.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SolraLor.Diagnostics.Permissions
{

    /// <summary>
    /// Command type for adding a new Permission. 
    /// </summary>
    [Export(typeof(PermissionsCommand))]
    internal sealed class AddPermissionCommand : PermissionsCommand
    {
        private readonly DomainsManager domains;
        private readonly PermissionsManager permissions;


        /// <summary>
        /// MEF calls this private constructor because of ImportingConstructor, so the constructor
        /// needs no wider access.
        /// </summary>
        [ImportingConstructor]
        private AddPermissionCommand([Import] DomainsManager domains, [Import] PermissionsManager permissions)
        {
            this.domains = domains;
            this.permissions = permissions;
        }

        public override CmdBase Cmd
        {
            get
            {
                // A new Cmd is built each time this property is read. Of the five arguments, only
                // 'control' may be left out, and AddPermission supplies its default.
                return new Cmd(
                    "ADD",
                    "Add a permission to the database.",
                    AddPermission,
                    new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                    new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
                    new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                    new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                    new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'")
                    );
            }
        }

        /// <summary>
        /// Every failure path prints to the console and returns. The outer catch turns any
        /// exception from resolving, parsing or registering into a printed message, so nothing
        /// reaches the interpreter.
        /// </summary>
        private void AddPermission(UserArgumentValues args)
        {
            try
            {
                // Resolve the permission's `AppliesTo` domain.
                string appliesToString;
                args.GetValueForArgument("appliesTo", out appliesToString);
                var appliesToDomain = domains.Resolve(new DomainName(appliesToString));
                // A fully masked address is treated as an unresolved domain, so no permission is
                // formed for a name or host ID that matches nothing.
                if (appliesToDomain.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '{0}'", appliesToString);
                    return;
                }
                // Resolve the permission's `target` domain.
                string targetString;
                args.GetValueForArgument("target", out targetString);
                var targetArgs = domains.Resolve(new DomainName(targetString));
                // The target gets the same check, so a misspelt target stops here before priority
                // or level are read.
                if (targetArgs.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '{0}'", targetString);
                    return;
                }
                // Retrieve the priority of the permission
                Priority priority;
                // Priority is checked before level, so when both are invalid only 'Invalid
                // priority' is printed.
                if (!args.GetEnumValueForArgument("priority", out priority))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }

                // Retrieve the ownership level of the permission
                OwnerLevel level;
                if (!args.GetEnumValueForArgument("level", out level))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }

                // Retrieve the control level of the permission
                ControlLevel control;
                // Any false result from reading 'control' falls back to Listener, so the command
                // still succeeds without that argument.
                if (!args.GetEnumValueForArgument("control", out control))
                {
                    control = ControlLevel.Listener;
                }
                // Form the permission
                var perm = new Permission(appliesToDomain, targetArgs, level, priority, control);

                // Attempt to register the permission
                var result = permissions.Register(perm);
                // Any other Result is printed as it stands, which shows the user the manager's
                // reason code.
                if (result == Result.Success)
                {
                    Console.WriteLine("Registered permission OK");
                }
                else
                {
                    Console.WriteLine("Failed to register permission: {0}", result);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error adding permission: {0}", ex.Message);
            }
        }
    }
}
