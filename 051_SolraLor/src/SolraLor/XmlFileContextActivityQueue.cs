/*
 * Defines the ADD console command. It builds a permission from a client, a target domain, a
 * priority, an ownership level and an optional control level, then registers it with the
 * permissions manager. Both names are resolved to addresses through the domains manager and the
 * enum arguments are read in turn. The first input that fails prints a message and ends the
 * command before anything is registered.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal sealed class XmlFileContextActivityQueue
    {
        private readonly DomainsManager domainsManager;
        private readonly PermissionsManager permissionsManager;

        internal XmlFileContextActivityQueue(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase Command
        {
            get
            {
                return new Cmd("ADD", "Add a permission to the database.", AddPermission,
                    new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                    new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
                    new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                    new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                    new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'")
                    );
            }
        }

        /// <summary>
        /// The whole handler runs inside one try, so an exception from resolution, parsing,
        /// construction or registration is printed with its message instead of reaching the command
        /// interpreter.
        /// </summary>
        private void AddPermission(UserArgumentValues arguments)
        {
            try
            {
                arguments.GetValueForArgument("appliesTo", out string appliesTo);
                var appliesToDomainAddress = domainsManager.Resolve(new DomainName(appliesTo));
                if (appliesToDomainAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '" + appliesTo + "'");
                    return;
                }

                // The target gets the same fully masked check as the client, so both ends of the
                // new permission are resolved addresses.
                arguments.GetValueForArgument("target", out string targetDomainAddress);
                var target = domainsManager.Resolve(new DomainName(targetDomainAddress));
                if (target.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '" + targetDomainAddress + "'");
                    return;
                }

                // A false return for priority or level ends the command with its own message. Only
                // the control level falls back to a default.
                if (!arguments.GetEnumValueForArgument("priority", out Priority priorityEnum))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }

                if (!arguments.GetEnumValueForArgument("level", out OwnerLevel ownerLevel))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }

                if (!arguments.GetEnumValueForArgument("control", out ControlLevel controlLevel))
                {
                    // default to listener
                    controlLevel = ControlLevel.Listener;
                }

                // Owner level comes before priority in the constructor, which is the reverse of
                // the order the arguments are read in.
                Permission newPermission = new Permission(appliesToDomainAddress, target, ownerLevel, priorityEnum, controlLevel);
                // Any result other than Success is reported by printing its value.
                Result result = permissionsManager.Register(newPermission);
                if (result == Result.Success)
                {
                    Console.WriteLine("Registered permission OK");
                }
                else
                {
                    Console.WriteLine(string.Format("Failed to register permission: {0}", result));
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Encountered an error adding permission: " + exception.Message);
            }
        }
    }
}
