/*
 * Implements the permission REMove command, which deletes the permission linking a client domain
 * to a target domain. RemovePermission resolves both names through the domains manager, passes the
 * two addresses to the permissions manager's Deregister and prints whether removal succeeded.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal sealed class StoreDesignerDriveConverter
    {
        private readonly DomainsManager _domainsManager;
        private readonly PermissionsManager _pm;

        internal StoreDesignerDriveConverter(DomainsManager domainsManager, PermissionsManager pm)
        {
            _domainsManager = domainsManager;
            _pm = pm;
        }

        internal CmdBase CheckComponent
        {
            get
            {
                return new Cmd("REMove", "Remove a permission from the database.",
                    RemovePermission,
                    new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                    new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"));
            }
        }

        private void RemovePermission(UserArgumentValues arguments)
        {
            try
            {
                string appliesTo;
                arguments.GetValueForArgument("appliesTo", out appliesTo);

                // A client name that matches no domain resolves to a fully masked address and
                // stops the command before anything is removed.
                var key = _domainsManager.Resolve(new DomainName(appliesTo));
                if (key.IsFullyMasked)
                {
                    Console.WriteLine(string.Format("Unable to resolve client '{0}'", key));
                    return;
                }

                string target;
                arguments.GetValueForArgument("target", out target);
                // The target is used as resolved; only the client gets a fully masked check.
                var ta = _domainsManager.Resolve(new DomainName(target));

                var result = _pm.Deregister(key, ta);
                if (result == Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                }
                else
                {
                    Console.WriteLine(string.Format("Failed to remove permission: {0}", result));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error removing permission: " + e.Message);
            }
        }
    }
}
