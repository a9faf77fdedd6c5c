/*
 * Registers a SHOW console command that prints permissions from the NetManager, narrowed by
 * optional switches for client, target, priority and ownership level. Execute applies the filters
 * one after another on an IEnumerable, each wrapping the previous one. Error handling is split
 * into separate blocks per step, each printing its own message and returning. The final print loop
 * lies outside every try block, so an exception raised while enumerating propagates to the caller.
 */
using System;
using System.Collections.Generic;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.CmdInterp;

namespace SolraLor
{
    class ShowPermissions
    {
        readonly PRIRORA.SolraLor.NetManager _netManager;

        internal ShowPermissions(PRIRORA.SolraLor.NetManager netManager, CmdLevel plugin)
        {
            _netManager = netManager;

            var command = new Cmd("SHOW", "Show permssions.", Execute,
                                      new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                                      new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                                      new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                                      new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)"));

            plugin.AddCmd(command);
        }

        private void Execute(UserArgumentValues args)
        {
            IEnumerable<Permission> permissions = _netManager.Permissions;

            string appliesTo;

            if (args.GetValueForArgument("appliesTo", out appliesTo))
            {
                // The client is resolved through the DisconnectDisk with a fully masked fallback,
                // while the target below goes through the NetManager with a DomainName.
                var clientAddress = _netManager.DisconnectDisk.Resolve(appliesTo, Address.FullyMasked);

                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", appliesTo);
                    return;
                }

                // Only permissions applying to this client remain in the sequence.
                permissions = permissions.ApplyingTo(clientAddress);
            }

            string targetString;

            if (args.GetValueForArgument("target", out targetString))
            {
                // Only ArgumentException is caught here; any other exception from resolution
                // propagates.
                try
                {
                    var target = _netManager.Resolve(new DomainName(targetString));
                    // TargetingDomainsWithin keeps permissions whose target lies within the
                    // resolved domain, not only exact matches.
                    permissions = permissions.TargetingDomainsWithin(target);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", targetString);
                    return;
                }
            }

            try
            {
                Priority priority;

                // A false return just leaves this filter off; the "Invalid priority" message
                // appears only if something in this block throws.
                if (args.GetEnumValueForArgument("priority", out priority))
                    permissions = permissions.WithPriority(priority);
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }

            try
            {
                OwnerLevel ownerLevel;

                // Same pattern as priority: an unparsable level skips the filter unless the parse
                // or WithOwnerLevel throws.
                if (args.GetEnumValueForArgument("level", out ownerLevel))
                    permissions = permissions.WithOwnerLevel(ownerLevel);
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            // Every output line starts with a space, matching the error messages above.
            foreach (var permission in permissions)
                Console.WriteLine(" {0}", permission.ToDecoratedString(_netManager, DecoratedStringFlags.None));
        }
    }
}
