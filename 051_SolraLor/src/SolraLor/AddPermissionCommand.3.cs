/*
 * Implements the permission ADD command. It resolves the client and target domains, parses
 * priority, ownership level and an optional control level, then builds a Permission and registers
 * it with the PermissionsManager. Each failed step prints a message to the console and returns
 * early, so nothing is registered unless every mandatory value checks out.
 */
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Permissions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using System;
using System.ComponentModel.Composition;

namespace SolraLor
{
    /// <summary>
    /// Found by the permissions CommandLevel through MEF, which also injects both managers into the
    /// private constructor.
    /// </summary>
    [Export(typeof(PermissionsCommand))]
    internal sealed class AddPermissionCommand : PermissionsCommand
    {
        readonly DomainsManager domains;
        readonly PermissionsManager permissions;

        [ImportingConstructor]
        private AddPermissionCommand([Import] DomainsManager domains,
                           [Import] PermissionsManager permissions)
        {
            this.domains = domains;
            this.permissions = permissions;
        }

        public override CmdBase Cmd
        {
            get
            {
                // A new Cmd instance is built on every read of this getter. Its five arguments are
                // declared in the order appliesTo, target, priority, level, control.
                return new Cmd("ADD",
                               "Add a permission to the database.",
                               Execute,
                               new MandatoryArgument("appliesTo",
                                                     "Domain to which the permission applies {0}",
                                                     "(numerical Host ID OR a name string)"),
                               new MandatoryArgument("target",
                                                     "Domain targeted by the permission {0}",
                                                     "(dot-separated, numerical address OR domain name)"),
                               new MandatoryArgument("priority",
                                                     "Priority of the client with respect to other clients " +
                                                         "('interruptible', 'overriding' or 'exclusive')"),
                               new MandatoryArgument("level",
                                                     "Level of ownership of the client ('guest' or 'owner')"),
                               new OptionalArgument("control",
                                                     "Level of control that client has ('listener' " +
                                                         "or 'controller'"));
            }
        }

        void Execute(UserArgumentValues args)
        {
            try
            {
                string clientName;
                // The return value is ignored, so the string goes straight to DomainName and
                // Resolve. Anything thrown for a missing or malformed name lands in the catch at
                // the end.
                args.GetValueForArgument("appliesTo", out clientName);
                Address clientAddress = domains.Resolve(new DomainName(clientName),
                                                             IoStyle.DefaultCommandLike);
                // A fully masked address is how a name that did not resolve shows up here, so the
                // command stops before any permission is built.
                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '{0}'", clientName);
                    return;
                }

                string targetName;
                args.GetValueForArgument("target", out targetName);
                Address target = domains.Resolve(new DomainName(targetName),
                                                      IoStyle.DefaultCommandLike);
                if (target.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '{0}'", targetName);
                    return;
                }

                // Priority and level must both parse as enum values. When GetEnumValueForArgument
                // returns false, the command aborts with a message.
                Priority priority;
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
                // Control is optional. When it is absent or not parsed, the permission defaults to
                // Listener, so omitting it registers a listener.
                if (!args.GetEnumValueForArgument("control", out control))
                    control = ControlLevel.Listener;

                Permission permission = new Permission(clientAddress, target, level, priority, control);

                // Any Result other than Success is printed in its string form, so the manager's
                // reason reaches the user.
                Result result = permissions.Register(permission);

                if (result == Result.Success)
                {
                    Console.WriteLine("Registered permission OK");
                    return;
                }

                Console.WriteLine("Failed to register permission: {0}", result);
            }
            catch (Exception e)
            {
                // Any exception from resolution, parsing or registration is reported by its
                // message only, and the command does not rethrow.
                Console.WriteLine("Encountered an error adding permission: {0}", e.Message);
            }
        }
    }
}
