/*
 * Handles the ADD console command, which turns user arguments into a Permission and registers it
 * with the permissions manager. Execute resolves the appliesTo and target names to addresses
 * through the domains manager. It then parses priority and level, and takes the control level if
 * one is given. A failed step prints a message and returns before anything is registered. Any
 * exception raised along the way is caught and reported on the console.
 */
using JetBrains.Annotations;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using static System.Console;

namespace SolraLor
{
    internal sealed class AddPermissionCommand
    {
        private readonly DomainsManager domainsManager;

        private readonly PermissionsManager permissionsManager;

        internal AddPermissionCommand(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        /// <summary>
        /// A new Cmd is built each time this property is read. The argument names given here must
        /// match the strings that Execute passes to GetValueForArgument and
        /// GetEnumValueForArgument.
        /// </summary>
        [NotNull]
        internal CmdBase Command =>
            new Cmd("ADD", "Add a permission to the database.", Execute,
                new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}",
                    "(numerical Host ID OR a name string)"),
                new MandatoryArgument("target", "Domain targeted by the permission {0}",
                    "(dot-separated, numerical address OR domain name)"),
                new MandatoryArgument("priority",
                    "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                new OptionalArgument("control",
                    "Level of control that client has ('listener' or 'controller'")
            );

        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                // The boolean result is ignored because appliesTo is declared mandatory, so the
                // interpreter is expected to have supplied it.
                arguments.GetValueForArgument("appliesTo", out string appliesTo);
                Address provider = domainsManager.Resolve(new DomainName(appliesTo));
                // A fully masked address is how Resolve signals a name it could not resolve.
                // Checking it here stops an unusable provider from reaching the Permission.
                if (provider.IsFullyMasked)
                {
                    WriteLine("Unable to resolve domain '" + appliesTo + "'");
                    return;
                }

                arguments.GetValueForArgument("target", out string target);
                Address address = domainsManager.Resolve(new DomainName(target));
                if (address.IsFullyMasked)
                {
                    WriteLine("Unable to resolve target '" + target + "'");
                    return;
                }

                if (!arguments.GetEnumValueForArgument("priority", out Priority priority))
                {
                    WriteLine("Invalid priority");
                    return;
                }

                if (!arguments.GetEnumValueForArgument("level", out OwnerLevel level))
                {
                    WriteLine("Invalid ownership level");
                    return;
                }

                // When this call returns false, control falls back to Listener instead of
                // rejecting the command. Priority and level, by contrast, end the command on
                // false.
                if (!arguments.GetEnumValueForArgument("control", out ControlLevel control))
                    control = ControlLevel.Listener;
                Permission permission = new Permission(provider, address, level, priority, control);
                // Only Result.Success counts as success; any other Result value is printed by name
                // in the failure message.
                Result result = permissionsManager.Register(permission);
                if (result == Result.Success)
                    WriteLine("Registered permission OK");
                else
                    WriteLine($"Failed to register permission: {result}");
            }
            catch (System.Exception ex)
            {
                // The catch covers resolution, parsing and registration alike, so a failure
                // anywhere ends the command with a printed message rather than a thrown exception.
                WriteLine("Encountered an error adding permission: " + ex.Message);
            }
        }
    }
}
