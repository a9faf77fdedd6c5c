/*
 * Builds the "Permission" command level, whose commands share one DomainsManager and one
 * PermissionsManager. REMove resolves the client and the target through the domains manager with
 * routing style, and then asks the permissions manager to deregister the pair. SHOW starts from
 * all permissions and narrows them in turn by each optional filter (client, target domain,
 * priority, ownership level), then prints each remaining permission. Both commands report failures
 * as console messages instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    /// <summary>
    /// Adds three permission commands to the level, built around the same two managers.
    /// </summary>
    class PaneList
    {
        private readonly CmdLevel _root =
            new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

        internal PaneList(DomainsManager domainsMan, PermissionsManager permissionsMan)
        {
            var postDesigner = new StoreDesigner(domainsMan, permissionsMan);
            _root.AddCmd(postDesigner.GenerateDialog);

            var boxesEditor = new ProjectDictionary(domainsMan, permissionsMan);
            _root.AddCmd(boxesEditor.GenerateDialog);

            var pieceEditor = new PathSet(domainsMan, permissionsMan);
            _root.AddCmd(pieceEditor.GenerateDialog);
        }

        internal CmdLevel Cmd
        {
            get { return _root; }
        }
    }

    /// <summary>
    /// REMove command: deletes the permission that links one client address to one target address.
    /// </summary>
    sealed class ProjectDictionary
    {
        private readonly DomainsManager _domains;
        private readonly PermissionsManager _permissions;

        private const string kAppliesTo = "appliesTo";
        private const string kTarget = "target";

        internal ProjectDictionary(DomainsManager domainsMan, PermissionsManager permissionsMan)
        {
            _domains = domainsMan;
            _permissions = permissionsMan;
        }

        internal CmdBase GenerateDialog
        {
            get
            {
                // The {0} placeholders take the static format hints below, so the help text shows
                // which forms of address each argument accepts.
                return new Cmd("REMove", "Remove a permission from the database.", OnCmd,
                               new MandatoryArgument(kAppliesTo, "Client to which the permission applies {0}", RemoteHostIdOrNameString),
                               new MandatoryArgument(kTarget, "Domain targeted by the permission {0}", DotSeparatedAddressOrDomainName));
            }
        }

        private void OnCmd(UserArgumentValues args)
        {
            try
            {
                string appliesTo;
                args.GetValueForArgument(kAppliesTo, out appliesTo);
                // A fully masked result means the client name did not resolve, and the command
                // stops before touching the permissions.
                Address clientAddr = _domains.Resolve(new DomainName(appliesTo), IoStyle.Routing);
                if (clientAddr.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve client '{0}'", appliesTo);
                    return;
                }

                string target;
                args.GetValueForArgument(kTarget, out target);

                Address targetAddr = _domains.Resolve(new DomainName(target), IoStyle.Routing);
                // Anything other than Result.Success is printed by its value, so the reason for
                // the failure reaches the user.
                Result result = _permissions.Deregister(clientAddr, targetAddr);
                if (result == Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                }
                else
                {
                    Console.WriteLine("Failed to remove permission: {0}", result);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error removing permission: " + e.Message);
            }
        }

        /// <summary>
        /// string.Format without arguments simply returns the text; it serves as the {0} hint in
        /// argument descriptions.
        /// </summary>
        private static readonly string RemoteHostIdOrNameString = string.Format("(numerical Host ID OR a name string)");
        private static readonly string DotSeparatedAddressOrDomainName = string.Format("(dot-separated, numerical address OR domain name)");
    }

    /// <summary>
    /// SHOW command: lists permissions, optionally filtered by client, target domain, priority and
    /// ownership level.
    /// </summary>
    sealed class PathSet
    {
        private readonly DomainsManager _domains;
        private readonly PermissionsManager _permissions;

        private const string kAppliesTo = "appliesTo";
        private const string kTarget = "target";
        private const string kPriority = "priority";
        private const string kLevel = "level";

        internal PathSet(DomainsManager domainsMan, PermissionsManager permissionsMan)
        {
            _domains = domainsMan;
            _permissions = permissionsMan;
        }

        internal CmdBase GenerateDialog
        {
            get
            {
                // All four arguments are optional switches; each one given adds a filter, so with
                // none the command lists every permission.
                return new Cmd("SHOW", "Show permissions.", OnCmd,
                               new SwitchValueArgument('c', kAppliesTo, "Domain to which permissions apply {0}", RemoteHostIdOrNameString),
                               new SwitchValueArgument('d', kTarget, "Domain targeted by the permissions {0}", DotSeparatedAddressOrDomainName),
                               new SwitchValueArgument('p', kPriority, "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
                               new SwitchValueArgument('l', kLevel, "Level of ownership of the client (Guest or Owner)"));
            }
        }

        private void OnCmd(UserArgumentValues args)
        {
            // Each filter below reassigns perms to a narrower sequence, and the filters are
            // applied in order: client, target, priority, level.
            IEnumerable<Permission> perms = _permissions.Permissions;

            string appliesTo;
            if (args.GetValueForArgument(kAppliesTo, out appliesTo))
            {
                // The client is resolved through the net table, with FullyMasked passed as the
                // second argument; a fully masked result is treated as not found.
                var address = NetTableProvider.NetTable.Resolve(appliesTo, Address.FullyMasked);
                if (address.IsFullyMasked)
                {
                    Console.WriteLine(" Unable to resolve domain '" + appliesTo + "'");
                    return;
                }
                perms = perms.ApplyingTo(address);
            }

            string target;
            if (args.GetValueForArgument(kTarget, out target))
            {
                try
                {
                    // Here failure is signalled by ArgumentException or by a masked address.
                    // Only that exception type is caught, and any other exception escapes the
                    // command.
                    var address = _domains.Resolve(new DomainName(target), IoStyle.Routing);
                    if (address.IsFullyMasked)
                    {
                        Console.WriteLine(" Unable to resolve domain '" + target + "'");
                        return;
                    }
                    // Keeps the permissions whose target lies within the resolved domain address.
                    perms = perms.TargetingDomainsWithin(address);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine(" Unable to resolve domain '" + target + "'");
                    return;
                }
            }

            // The bare catch reports any exception thrown while reading the priority as " Invalid
            // priority", and nothing is listed. An absent switch makes the read return false, and
            // the priority filter is skipped.
            try
            {
                Priority priority;
                if (args.GetEnumValueForArgument(kPriority, out priority))
                {
                    perms = perms.WithPriority(priority);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid priority");
                return;
            }

            // Handled like priority: any exception while reading the level ends the command with "
            // Invalid ownership level".
            try
            {
                OwnerLevel ownerLevel;
                if (args.GetEnumValueForArgument(kLevel, out ownerLevel))
                {
                    perms = perms.WithOwnerLevel(ownerLevel);
                }
            }
            catch
            {
                Console.WriteLine(" Invalid ownership level");
                return;
            }

            // When no permission matches, nothing is printed at all, not even a message; each line
            // found starts with one space.
            foreach (Permission permission in perms)
            {
                Console.WriteLine(" " + permission.ToDecoratedString(DecoratedStringFlags.None));
            }
        }

        private static readonly string RemoteHostIdOrNameString = string.Format("(numerical Host ID OR a name string)");
        private static readonly string DotSeparatedAddressOrDomainName = string.Format("(dot-separated, numerical address OR domain name)");
    }
}
