/*
 * Handles the ADD permission command. It resolves the applies-to and target names to domain
 * addresses through the domains manager, and parses priority, ownership level and the optional
 * control level as enum values. It then registers a new permission with the permissions manager.
 * Validation stops at the first failure with a console message, and an exception thrown inside the
 * handler is printed rather than propagated to the interpreter.
 */
using System;
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Permissions;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Implementation of the 'ADD' (permission) command.
    /// </summary>
    internal sealed class FormEventArgsSymbolSite
    {
        #region Public methods.

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domains">Parent domains manager.</param>
        /// <param name="permissionsManager">Parent permissions manager.</param>
        internal FormEventArgsSymbolSite(DomainsManager domains, PermissionsManager permissionsManager)
        {
            _domains = domains;
            _permissionsManager = permissionsManager;
        }

        /// <summary>
        /// Gets the ADD command.
        /// </summary>
        internal CmdBase ChangeMemory => new Cmd
        (
            "ADD", "Add a permission to the database.", HandleAddCommand,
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

        #endregion

        #region Private methods.
        
        // Handles ADD permission.
        private void HandleAddCommand(UserArgumentValues userArgumentValues)
        {
            // The try covers the whole handler, including DomainName construction and the manager
            // calls, so exceptions from any of them end as an "Encountered an error adding
            // permission" message.
            try
            {
                // Get arguments and validate them.
                // Get applies to domain and validate it.
                userArgumentValues.GetValueForArgument("appliesTo", out string appliesTo);
                // The boolean from GetValueForArgument is not checked for this mandatory argument.
                // A fully masked result from Resolve is treated as unresolved and ends the command
                // before the target is looked at.
                var appliesToDomain = _domains.Resolve(new DomainName(appliesTo), new RoutingAssignerArgs.IoStyle());

                if (appliesToDomain.IsFullyMasked)
                {
                    Console.WriteLine($"Unable to resolve domain '{appliesTo}'");
                    return;
                }

                // Get target domain and validate it.
                userArgumentValues.GetValueForArgument("target", out string target);
                // The target is resolved the same way, and a fully masked address stops the
                // command before any enum argument is read.
                var targetDomain = _domains.Resolve(new DomainName(target), new RoutingAssignerArgs.IoStyle());

                if (targetDomain.IsFullyMasked)
                {
                    Console.WriteLine($"Unable to resolve target '{target}'");
                    return;
                }

                // Get priority and validate it.
                if (!userArgumentValues.GetEnumValueForArgument("priority", out Priority priority))
                {
                    // A priority value that does not parse as a Priority ends the command here;
                    // the accepted words are the ones listed in the argument help.
                    Console.WriteLine("Invalid priority");
                    return;
                }

                // Get level and validate it.
                if (!userArgumentValues.GetEnumValueForArgument("level", out OwnerLevel level))
                {
                    // An ownership level that does not parse as an OwnerLevel stops the command
                    // the same way.
                    Console.WriteLine("Invalid ownership level");
                    return;
                }

                // Get control level and validate it.
                if (!userArgumentValues.GetEnumValueForArgument("control", out ControlLevel control))
                {
                    // Control is optional: when it is absent or does not parse, the permission
                    // falls back to Listener instead of failing.
                    control = ControlLevel.Listener;
                }

                // All good so make permission object.
                Permission permission = new Permission(appliesToDomain, targetDomain, level, priority, control);
                // Only Success is reported as OK; any other Result value is printed by name, so
                // the user sees why registration failed.
                Result result = _permissionsManager.Register(permission);

                if (result == Result.Success)
                {
                    Console.WriteLine("Registered permission OK");
                }
                else
                {
                    Console.WriteLine($"Failed to register permission: {result}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error adding permission: " + ex.Message);
            }
        }

        #endregion

        #region Private data members.

        private readonly DomainsManager _domains;
        private readonly PermissionsManager _permissionsManager;

        #endregion
    }
}
