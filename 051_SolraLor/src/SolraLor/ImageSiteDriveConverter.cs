/*
 * Implements the permission ADD command, which builds one permission from user arguments and
 * registers it with the permissions manager. AddPermission resolves the client and target names
 * through the domains manager, parses the priority and the ownership level, and defaults the
 * control level. It then registers the permission and prints whether registration succeeded. Each
 * failed step prints its own message and stops before anything is registered.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal sealed class ImageSiteDriveConverter
    {
        private readonly DomainsManager _domainsManager;
        private readonly PermissionsManager _pm;

        internal ImageSiteDriveConverter(DomainsManager domainsManager, PermissionsManager pm)
        {
            _domainsManager = domainsManager;
            _pm = pm;
        }

        internal CmdBase CheckComponent
        {
            get
            {
                return new Cmd(
                    "ADD",
                    "Add a permission to the database.",
                    AddPermission,
                    new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                    new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
                    new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                    new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                    new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'")
                );
            }
        }

        private void AddPermission(UserArgumentValues arguments)
        {
            try
            {
                string appliesTo;
                // The returned flag is ignored because the argument is declared mandatory. A name
                // matching no domain resolves to a fully masked address, which is handled just
                // below.
                arguments.GetValueForArgument("appliesTo", out appliesTo);
                var key = _domainsManager.Resolve(new DomainName(appliesTo));
                if (key.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '" + appliesTo + "'");
                    return;
                }

                string target;
                arguments.GetValueForArgument("target", out target);
                var ta = _domainsManager.Resolve(new DomainName(target));
                if (ta.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '" + target + "'");
                    return;
                }

                Priority priority;
                if (!arguments.GetEnumValueForArgument<Priority>("priority", out priority))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }

                OwnerLevel level;
                if (!arguments.GetEnumValueForArgument<OwnerLevel>("level", out level))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }

                ControlLevel control;
                // A false result here, whether the optional control argument was omitted or not
                // understood, makes the control level fall back to Listener. Priority and level
                // stop the command in that case instead.
                if (!arguments.GetEnumValueForArgument<ControlLevel>("control", out control))
                {
                    control = ControlLevel.Listener;
                }

                // The constructor takes level before priority, the reverse of the argument order
                // above.
                var p = new Permission(key, ta, level, priority, control);

                // Any Result other than Success is printed in its string form.
                var r = _pm.Register(p);
                if (r == Result.Success)
                {
                    Console.WriteLine("Registered permission OK");
                }
                else
                {
                    Console.WriteLine(string.Format("Failed to register permission: {0}", r));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error adding permission: " + e.Message);
            }
        }
    }
}
