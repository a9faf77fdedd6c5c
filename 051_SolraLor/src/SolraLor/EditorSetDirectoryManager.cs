/*
 * Builds the permission REMove command, which resolves a client and a target by domain name and
 * asks the permissions manager to deregister the permission between them. The handler catches and
 * prints every exception inside it, so a bad name or a failing call ends in a console message
 * instead of escaping the command.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    internal sealed class EditorSetDirectoryManager
    {
        private readonly DomainsManager domainsManager;
        private readonly PermissionsManager permissionsManager;

        internal EditorSetDirectoryManager(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase ConnectToolbox
        {
            get
            {
                return new Cmd("REMove",
                               "Remove a permission from the database.",
                               RemovePermission,
                               new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                               new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)")
                            );
            }
        }

        private void RemovePermission(UserArgumentValues args)
        {
            try
            {
                string applyingToString;
                // The returned flag is ignored because the argument is mandatory; the string is
                // wrapped in a DomainName and resolved by name, and a fully masked address is read
                // as no match.
                args.GetValueForArgument("appliesTo", out applyingToString);

                Address applyingTo = domainsManager.Resolve(new DomainName(applyingToString), IoStyle.ByName);

                if (applyingTo.IsFullyMasked)
                {
                    Console.WriteLine(string.Format("Unable to resolve client '{0}'", applyingTo));
                    return;
                }

                string targetString;
                args.GetValueForArgument("target", out targetString);

                // The target address is passed to Deregister exactly as it was resolved; the
                // Result that Deregister returns decides which message is printed.
                Address target = domainsManager.Resolve(new DomainName(targetString), IoStyle.ByName);

                var result = permissionsManager.Deregister(applyingTo, target);

                if (result == Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                }
                else
                {
                    // Any Result other than Success is printed by its string form.
                    Console.WriteLine(string.Format("Failed to remove permission: {0}", result));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error removing permission: " + ex.Message);
            }
        }
    }
}
