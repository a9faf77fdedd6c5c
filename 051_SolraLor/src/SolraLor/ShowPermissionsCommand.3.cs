/*
 * Implements the permission SHOW command. It starts from every permission held by the NetManager
 * and narrows the sequence with each switch the user supplied: client (c), target (d), priority
 * (p) and ownership level (l). It then prints whatever remains. The filters stack, so supplying
 * both a client and a priority lists only permissions that pass both. An unresolvable domain or an
 * exception while filtering prints a message and stops before anything is listed.
 */
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Permissions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace SolraLor
{
    [Export(typeof(PermissionsCommand))]
    internal sealed class ShowPermissionsCommand : PermissionsCommand
    {
        readonly NetManager net;

        [ImportingConstructor]
        private ShowPermissionsCommand([Import] NetManager net)
        {
            this.net = net;
        }

        public override CmdBase Cmd
        {
            get
            {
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
                                                       "Priority of the client with respect to other clients " +
                                                           "(Interruptible, Overriding or Exclusive)"),
                               new SwitchValueArgument('l',
                                                       "level",
                                                       "Level of ownership of the client (Guest or Owner)"));

            }
        }

        void Execute(UserArgumentValues args)
        {
            // Each filter below reassigns this working sequence, so with no switches every
            // permission is printed.
            IEnumerable<Permission> permissions = net.Permissions.Permissions;

            string argumentValue;
            if (args.GetValueForArgument("appliesTo", out argumentValue))
            {
                // The client value is resolved through net.Table rather than the domains manager.
                // A fully masked result is treated as not found.
                Address lhs = net.Table.CopyDomainAndClonePane(argumentValue, Address.FullyMasked);
                if (lhs.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", argumentValue);
                    return;
                }

                permissions = permissions.ApplyingTo(lhs);
            }

            // The target is resolved through net.Domains and the sequence is narrowed by
            // TargetingDomainsWithin. An ArgumentException from resolving is reported the same way
            // as a masked address.
            if (args.GetValueForArgument("target", out argumentValue))
            {
                try
                {
                    Address target = net.Domains.Resolve(new DomainName(argumentValue),
                                                       IoStyle.DefaultCommandLike);
                    if (target.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '{0}'", argumentValue);
                        return;
                    }
                    permissions = permissions.TargetingDomainsWithin(target);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '{0}'", argumentValue);
                    return;
                }
            }

            // Any exception while parsing the priority or applying its filter is reported as an
            // invalid priority. A value that GetEnumValueForArgument simply rejects applies no
            // filter and prints nothing.
            try
            {
                Priority priorityValue;
                if (args.GetEnumValueForArgument("priority", out priorityValue))
                    permissions = permissions.WithPriority(priorityValue);
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }

            // The level works the same way as priority: an exception reports an invalid level, and
            // a rejected value leaves the sequence unfiltered.
            try
            {
                OwnerLevel levelValue;
                if (args.GetEnumValueForArgument("level", out levelValue))
                    permissions = permissions.WithOwnerLevel(levelValue);
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            // Each remaining permission is printed with a leading space, in the form
            // ToDecoratedString produces when given the NetManager.
            foreach (var permission in permissions)
                Console.WriteLine(String.Format(" {0}", permission.ToDecoratedString(net)));
        }
    }
}
