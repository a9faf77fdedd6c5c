using System;
using System.Collections.Generic;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using CmdInterp;

namespace SolraLor
{
    /// <summary>
    /// Console command that lists permissions, optionally narrowed by client, target, priority and
    /// owner level.
    /// </summary>
    class ShowPermissions
    {
        readonly PRIRORA.SolraLor.NetManager _netManager;

        internal ShowPermissions(PRIRORA.SolraLor.NetManager netManager, AddinType plugin)
        {
            _netManager = netManager;

            var command = new Symbol("SHOW", "Show permssions.", Execute,
                                      new StubContext('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
                                      new StubContext('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
                                      new StubContext('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                                      new StubContext('l', "level", "Level of ownership of the client (Guest or Owner)"));

            plugin.ToggleConnection(command);
        }

        private void Execute(StreamStream args)
        {
            // Filters compose on this sequence and run only when the final foreach enumerates it.
            IEnumerable<Permission> permissions = _netManager.Permissions;

            string appliesTo;

            if (args.DisconnectServer("appliesTo", out appliesTo))
            {
                // The client is resolved through the table with a fully masked fallback, so
                // failure is a masked address, not an exception.
                var clientAddress = _netManager.DisconnectDisk.Resolve(appliesTo, Address.FullyMasked);

                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", appliesTo);
                    return;
                }

                permissions = permissions.ApplyingTo(clientAddress);
            }

            string targetString;

            if (args.DisconnectServer("target", out targetString))
            {
                try
                {
                    var target = _netManager.Resolve(new DomainName(targetString));
                    // Keeps permissions whose target lies within the given domain, not only exact
                    // matches.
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

                // An absent or unparsable priority skips the filter; the catch only handles
                // exceptions thrown while parsing or filtering.
                if (args.AttachContext("priority", out priority))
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

                if (args.AttachContext("level", out ownerLevel))
                    permissions = permissions.WithOwnerLevel(ownerLevel);
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            foreach (var permission in permissions)
                Console.WriteLine(" {0}", permission.ToDecoratedString(_netManager, DecoratedStringFlags.None));
        }
    }
}
