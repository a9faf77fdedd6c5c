/*
 * Builds the permission ADD command, which resolves a client and a target by domain name, reads
 * priority, ownership level and an optional control level, and registers the resulting permission
 * with the permissions manager. Each step that fails to resolve or parse prints its own message
 * and returns before anything is registered. Any exception thrown along the way is caught at the
 * end of the handler and printed with its message.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    internal sealed class PaneEditorDirectoryManager
    {
        private readonly DomainsManager domainsManager;
        private readonly PermissionsManager permissionsManager;

        internal PaneEditorDirectoryManager(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase ConnectToolbox
        {
            get
            {
                return new Cmd("ADD",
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

        private void AddPermission(UserArgumentValues args)
        {
            try
            {
                string applyingToString;
                // The flag from reading a mandatory argument is ignored; the value is wrapped in a
                // DomainName and resolved by name, and a fully masked address means no match.
                args.GetValueForArgument("appliesTo", out applyingToString);

                Address applyingTo = domainsManager.Resolve(new DomainName(applyingToString), IoStyle.ByName);

                if (applyingTo.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '" + applyingToString + "'");
                    return;
                }

                string targetString;
                args.GetValueForArgument("target", out targetString);

                Address target = domainsManager.Resolve(new DomainName(targetString), IoStyle.ByName);

                if (target.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '" + targetString + "'");
                    return;
                }

                Priority priority;

                // Priority and level are required, so a false return from the enum read ends the
                // command with a message.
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

                // Control is optional: whenever no control value is read, the permission falls
                // back to Listener.
                if (!args.GetEnumValueForArgument("control", out control))
                {
                    control = ControlLevel.Listener;
                }

                // The constructor takes the ownership level before the priority, the reverse of
                // the order in which the command declares its arguments.
                var permission = new Permission(applyingTo, target, level, priority, control);

                var result = permissionsManager.Register(permission);

                // Any Result other than Success is printed by name, and nothing is retried.
                if (result == Result.Success)
                {
                    Console.WriteLine("Registered permission OK");
                }
                else
                {
                    Console.WriteLine(string.Format("Failed to register permission: {0}", result));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error adding permission: " + ex.Message);
            }
        }
    }
}
