/*
 * Provides the SHOW permissions command, which lists permissions narrowed by any mix of optional
 * switches. It starts from all known permissions and adds one filter for each switch given:
 * client, target domain, priority and ownership level. A switch that fails to resolve or parse
 * prints a message, and nothing is listed. With no switches, every permission is printed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Permissions;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    [Export(typeof (PermissionsCommand))]
    sealed class DeviceTokenServerLayout : PermissionsCommand
    {
        readonly NetManager net;

        [ImportingConstructor]
        DeviceTokenServerLayout([Import] NetManager net)
        {
            this.net = net;
        }

        public override PRIRORA.CmdInterp.CmdBase Cmd
        {
            get
            {
                return new PRIRORA.CmdInterp.Cmd(
                    "SHOW", "Show permissions.",
                    ShowPermissions,
                    new PRIRORA.CmdInterp.SwitchValueArgument('a', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                    new PRIRORA.CmdInterp.SwitchValueArgument('t', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                    new PRIRORA.CmdInterp.SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                    new PRIRORA.CmdInterp.SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)")
            );
            }
        }

        void ShowPermissions(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            // This is the starting set; each supplied switch replaces it with a narrower sequence.
            IEnumerable<Permission> rules = this.net.Permissions.Permissions;

            string value;
            if (args.GetValueForArgument("appliesTo", out value))
            {
                // FindIcon is given Address.FullyMasked as its fallback, so a masked result means
                // the client name did not resolve.
                var clientAddress =
                    this.net.GenerateDockingPane.FindIcon(
                        value, Address.FullyMasked);
                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", value);
                    return;
                }
                rules = rules.ApplyingTo(clientAddress);
            }
            if (args.GetValueForArgument("target", out value))
            {
                try
                {
                    // Here resolution failure comes as an ArgumentException or as a masked
                    // address.
                    var targetAddress =
                        this.net.Domains.Resolve(new DomainName(value));
                    if (targetAddress.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '{0}'", value);
                        return;
                    }
                    // Keeps permissions whose target lies within the resolved domain address.
                    rules = rules.TargetingDomainsWithin(targetAddress);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", value);
                    return;
                }
            }
            // Any exception while reading or applying the priority is reported as an invalid
            // priority; the level switch below is handled the same way.
            try
            {
                Priority value2;
                if (args.GetEnumValueForArgument("priority", out value2))
                    rules = rules.WithPriority(value2);
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }
            try
            {
                OwnerLevel value2;
                if (args.GetEnumValueForArgument("level", out value2))
                    rules = rules.WithOwnerLevel(value2);
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }
            foreach (var rule in rules)
                Console.WriteLine(" {0}", rule.ToDecoratedString(this.net));
        }
    }
}
