/*
 * Registers the ADD command, which builds a Permission and registers it with the NetManager. The
 * permission is made from the resolved applicant and target addresses, a priority, an ownership
 * level and an optional control level. Each step prints a message and returns at the first
 * failure. A permission is therefore only built once both addresses resolve and both mandatory
 * enums parse. The Result from Register is printed, whether success or the failing value.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal class GroupSettings
    {
        private readonly NetManager activePath;

        internal GroupSettings(NetManager activePath, CmdLevel optionsPosition)
        {
            this.activePath = activePath;

            optionsPosition.AddCmd(new Cmd("ADD", "Add a permission to the database.", ProcessDevice,
                new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
                new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'")));
        }

        private void ProcessDevice(UserArgumentValues activePath)
        {
            try
            {
                activePath.GetValueForArgument("appliesTo", out string applicantString);
                // Both addresses are resolved by wrapping the text in a DomainName; a fully masked
                // address marks a failed resolution.
                var applicantAddress = this.activePath.Resolve(new DomainName(applicantString));
                if (applicantAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '{0}'", applicantString);
                    return;
                }

                activePath.GetValueForArgument("target", out string targetString);
                var targetAddress = this.activePath.Resolve(new DomainName(targetString));
                if (targetAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '{0}'", targetString);
                    return;
                }

                // A false return from the enum parse stops the command with a message, so no
                // permission is built.
                if (!activePath.GetEnumValueForArgument("priority", out Priority priority))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }

                if (!activePath.GetEnumValueForArgument("level", out OwnerLevel level))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }

                // Control is optional: when it is missing or does not parse, it falls back to
                // Listener instead of failing.
                if (!activePath.GetEnumValueForArgument("control", out ControlLevel control))
                    control = ControlLevel.Listener;

                // The constructor takes level before priority, the reverse of the order in which
                // they were parsed.
                var newPermission = new Permission(applicantAddress, targetAddress, level, priority, control);
                var result = this.activePath.Register(newPermission);

                // Only Result.Success counts as success; any other value is printed as the reason.
                if (result == Result.Success)
                    Console.WriteLine("Registered permission OK");
                else
                    Console.WriteLine("Failed to register permission: {0}", result);
            }
            catch (Exception e)
            {
                // Any exception from resolution, parsing or registration is reported here instead
                // of propagating.
                Console.WriteLine("Encountered an error adding permission: {0}", e.Message);
            }
        }
    }
}
