/*
 * Registers the SHOW command, which prints the NetManager's permissions narrowed by optional
 * applicant, target, priority and ownership-level switches. Each given switch adds an
 * extension-method filter to the previous sequence in that order. Nothing is printed until the
 * final loop, and every line starts with a space. Each filter step handles its own failure.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal class LineDictionary
    {
        private readonly NetManager activePath;

        internal LineDictionary(NetManager activePath, CmdLevel optionsPosition)
        {
            this.activePath = activePath;

            optionsPosition.AddCmd(new Cmd("SHOW", "Show permssions.", ProcessDevice,
                new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)")));
        }

        private void ProcessDevice(UserArgumentValues activePath)
        {
            IEnumerable<Permission> permissions = this.activePath.Permissions;

            if (activePath.GetValueForArgument("appliesTo", out string applicantSelector))
            {
                // The applicant is resolved from the raw string through RebuildMenu, whereas the
                // target below goes through DomainName and the NetManager's Resolve.
                var applicantAddress = this.activePath.RebuildMenu.Resolve(applicantSelector);
                if (applicantAddress.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", applicantSelector);
                    return;
                }
                permissions = permissions.ApplyingTo(applicantAddress);
            }

            if (activePath.GetValueForArgument("target", out string targetSelector))
            {
                // A target failure is detected only through an ArgumentException, not through a
                // fully masked check.
                try
                {
                    var targetAddress = this.activePath.Resolve(new DomainName(targetSelector));
                    permissions = permissions.TargetingDomainsWithin(targetAddress);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", targetSelector);
                    return;
                }
            }

            // A priority that fails to parse without throwing just leaves this filter off; only an
            // exception prints the message.
            try
            {
                if (activePath.GetEnumValueForArgument("priority", out Priority priority))
                    permissions = permissions.WithPriority(priority);
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }

            // The ownership level follows the same rule: only an exception prints the message.
            try
            {
                if (activePath.GetEnumValueForArgument("level", out OwnerLevel level))
                    permissions = permissions.WithOwnerLevel(level);
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            // The filters run during this enumeration, and each permission is formatted with the
            // NetManager passed in.
            foreach (var permission in permissions)
                Console.WriteLine(" {0}", permission.ToDecoratedString(this.activePath, DecoratedStringFlags.None));
        }
    }
}
