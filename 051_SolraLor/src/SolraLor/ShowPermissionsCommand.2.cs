/*
 * Builds the console command SHOW, which starts from every permission the permissions manager
 * holds and narrows the sequence with one filter for each switch given: client, target, priority
 * and ownership level. Each filter replaces the sequence with a narrower one, so given switches
 * combine, and with none every permission is printed. An unresolvable domain or a failing priority
 * or level step prints a message and stops before any permission is printed.
 */
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    /// <summary>
    /// Allows permissions to be shown and filtered via the command-line console
    /// </summary>
    internal sealed class ShowPermissionsCommand
    {
        #region Private field
        private readonly DomainsManager domainsManager;
        private readonly PermissionsManager permissionsManager;
        #endregion

        internal ShowPermissionsCommand(DomainsManager domainsManager,
                                              PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase Command
        {
            get
            {
                // All four arguments are switch values, with the short letters c, d, p and l, so
                // any combination, including none, is valid.
                return new Cmd("SHOW",
                               "Show permissions.",
                               Execute,
                               new SwitchValueArgument('c',
                                                        "appliesTo",
                                                        "Domain to which permissions apply {0}",
                                                        "(numerical Host ID OR a name string)"),
                                new SwitchValueArgument('d',
                                                        "target",
                                                        "Domain targeted by the permissions {0}",
                                                        "(dot-separated, numerical address OR domain name)"),
                                new SwitchValueArgument('p',
                                                        "priority",
                                                        "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                                new SwitchValueArgument('l',
                                                        "level",
                                                        "Level of ownership of the client (Guest or Owner)"));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // Declared as IEnumerable so each filter's result can be assigned back to the same
            // variable.
            IEnumerable<Permission> permissions = permissionsManager.Permissions;

            string clientString;
            if(args.GetValueForArgument("appliesTo", out clientString))
            {
                // The client is resolved through NetTableProvider.NetTable with FullyMasked as the
                // fallback, unlike the target, which goes through the domains manager.
                var client = NetTableProvider.NetTable.Resolve(clientString, Address.FullyMasked);

                if(client.IsFullyMasked)
                {
                    System.Console.WriteLine(" Unable to resolve domain '" + clientString + "'");
                    return;
                }

                // The sequence is narrowed to permissions for the resolved client.
                permissions = permissions.ApplyingTo(client);
            }

            string targetString;
            if(args.GetValueForArgument("target", out targetString))
            {
                try
                {
                    // An ArgumentException from building the DomainName or resolving it is treated
                    // the same as an unresolved name.
                    var target = domainsManager.Resolve(new DomainName(targetString));
                    if (target.IsFullyMasked)
                    {
                        System.Console.WriteLine(" Unable to resolve domain '" + targetString + "'");
                        return;
                    }
                    // The sequence is narrowed using the resolved target address.
                    permissions = permissions.TargetingDomainsWithin(target);
                }
                catch(System.ArgumentException)
                {
                    System.Console.WriteLine(" Unable to resolve domain '" + targetString + "'");
                    return;
                }
            }

            try
            {
                Priority priority;
                // A false return skips this filter; any exception while reading or filtering is
                // reported as an invalid priority.
                if(args.GetEnumValueForArgument("priority", out priority))
                {
                    permissions = permissions.WithPriority(priority);
                }
            }
            catch
            {
                System.Console.WriteLine(" Invalid priority");
                return;
            }

            try
            {
                OwnerLevel level;
                // Like priority: a false return skips the filter and any exception is reported as
                // an invalid ownership level.
                if(args.GetEnumValueForArgument("level", out level))
                {
                    permissions = permissions.WithOwnerLevel(level);
                }
            }
            catch
            {
                System.Console.WriteLine(" Invalid ownership level");
                return;
            }

            foreach(var permission in permissions)
            {
                // Each permission is printed with a leading space, decorated through the
                // NetManager instance with no flags.
                System.Console.WriteLine(" " + permission.ToDecoratedString(NetManager.Instance, DecoratedStringFlags.None));
            }
        }
    }
}
