/*
 * Handles the SHOW console command, which prints permissions after narrowing them by each filter
 * the user supplies. Execute starts from every permission and, for each switch present, replaces
 * the sequence with a filtered one. The switches are client, target, priority and ownership level.
 * The client is resolved through the shared net table and the target through the domains manager.
 * An unresolved name or a failed enum parse prints a message and stops, so nothing is printed for
 * that run.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using static System.Console;

namespace SolraLor
{
    internal sealed class ShowPermissionsCommand
    {
        private readonly DomainsManager domainsManager;

        private readonly PermissionsManager permissionsManager;

        internal ShowPermissionsCommand(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        [NotNull]
        internal CmdBase Command => new Cmd("SHOW", "Show permissions.", Execute,
            new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}",
                "(numerical Host ID OR a name string)"),
            new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}",
                "(dot-separated, numerical address OR domain name)"),
            new SwitchValueArgument('p', "priority",
                "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
            new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)")
        );

        private void Execute(UserArgumentValues arguments)
        {
            // With no switches given, every permission in the manager is printed. Each switch that
            // is present narrows this sequence further.
            IEnumerable<Permission> permissions = permissionsManager.Permissions;
            if (arguments.GetValueForArgument("appliesTo", out string provider_name))
            {
                // The client is resolved through CoreComponentsImporter's net table with
                // FullyMasked as the fallback, so a fully masked result means the name was not
                // found.
                Address clientArg = CoreComponentsImporter.NetTableProvider.NetTable.Resolve(provider_name, Address.FullyMasked);

                if (clientArg.IsFullyMasked)
                {
                    WriteLine(" Unable to resolve domain '" + provider_name + "'");
                    return;
                }

                permissions = permissions.ApplyingTo(clientArg);
            }

            if (arguments.GetValueForArgument("target", out string target_name))
            {
                // The target is resolved differently: a name that cannot be resolved is reported
                // through ArgumentException or a masked address.
                try
                {
                    Address addressArg = domainsManager.Resolve(new DomainName(target_name));
                    if (addressArg.IsFullyMasked)
                    {
                        WriteLine(" Unable to resolve domain '" + target_name + "'");
                        return;
                    }
                    // Narrows the sequence through TargetingDomainsWithin, using the resolved
                    // target address.
                    permissions = permissions.TargetingDomainsWithin(addressArg);
                }
                catch (System.ArgumentException)
                {
                    WriteLine(" Unable to resolve domain '" + target_name + "'");
                    return;
                }
            }

            // A false return from the parse simply skips this filter. Only an exception is treated
            // as an invalid priority and ends the command.
            try
            {
                if (arguments.GetEnumValueForArgument("priority", out Priority priority))
                    permissions = permissions.WithPriority(priority);
            }
            catch
            {
                WriteLine(" Invalid priority");
                return;
            }

            // The level filter follows the same pattern: false skips the filter, and an exception
            // ends the command with a message.
            try
            {
                if (arguments.GetEnumValueForArgument("level", out OwnerLevel level))
                    permissions = permissions.WithOwnerLevel(level);
            }
            catch
            {
                WriteLine(" Invalid ownership level");
                return;
            }

            // Each line is indented by one space, the same as the error messages above.
            foreach (var permission in permissions)
                WriteLine(" " + permission.ToDecoratedString());
        }
    }
}
