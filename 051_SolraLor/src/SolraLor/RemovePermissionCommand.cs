/*
 * Provides the REMove command, which resolves a client and a target domain and asks the
 * permissions manager to deregister the permission between them. Only the client is checked for a
 * fully masked address. The target's address goes to Deregister as resolved, and the manager's
 * result decides the message. Exceptions thrown while resolving or deregistering are caught and
 * printed.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal sealed class RemovePermissionCommand
    {
        private readonly DomainsManager m_domainsManager;
        private readonly PermissionsManager m_permManager;

        internal RemovePermissionCommand(DomainsManager domainsManager, PermissionsManager permManager)
        {
            m_domainsManager = domainsManager;
            m_permManager = permManager;
        }

        internal CmdBase DELETE_CMD
        {
            get
            {
                return new Cmd("REMove", "Remove a permission from the database.", RemovePermission,
                               new MandatoryArgument("appliesTo",
                                                     "Client to which the permission applies {0}",
                                                     "(numerical Host ID OR a name string)"),
                               new MandatoryArgument("target",
                                                     "Domain targeted by the permission {0}",
                                                     "(dot-separated, numerical address OR domain name)"));
            }
        }

        private void RemovePermission(UserArgumentValues args)
        {
            try
            {
                string appliesToStr;
                args.GetValueForArgument("appliesTo", out appliesToStr);
                Address appliesTo = m_domainsManager.Resolve(new DomainName(appliesToStr));
                // A fully masked address is treated as a failed resolution of the client, and
                // nothing is deregistered.
                if (appliesTo.IsFullyMasked)
                {
                    Console.WriteLine($"Unable to resolve client '{appliesToStr}'");
                    return;
                }

                string targetStr;
                args.GetValueForArgument("target", out targetStr);
                Address target = m_domainsManager.Resolve(new DomainName(targetStr));

                // Any result other than Success is printed by its name through the {0}
                // placeholder.
                var result = m_permManager.Deregister(appliesTo, target);
                if (result == PRIRORA.SolraLor.Permissions.Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                    return;
                }

                Console.WriteLine("Failed to remove permission: {0}", result);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error removing permission: " + e.Message);
            }
        }
    }
}
