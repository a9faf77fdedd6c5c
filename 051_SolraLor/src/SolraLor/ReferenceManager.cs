/*
 * Registers a REMove console command that removes a permission identified by a client and a target
 * domain. RemovePermission resolves both mandatory arguments to addresses through
 * NetManager.Resolve and hands the pair to Deregister. It then prints OK or the returned Result.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    /// <summary>
    /// Adds a permission remover to the <see cref="NetManager"/>.
    /// </summary>
    class ReferenceManager
    {
        private readonly NetManager _netManager;

        internal ReferenceManager(NetManager netManager,
                          CmdLevel consoleInterpreter)
        {
            _netManager = netManager;

            consoleInterpreter.AddCmd(new Cmd("REMove",
                                                             "Remove a permission from the database.",
                                                             RemovePermission,
                                                             new Argument[]
                                                             {
                                                                 new MandatoryArgument("appliesTo",
                                                                              "Client to which the permission applies {0}",
                                                                              "(numerical Host ID OR a name string)"),
                                                                 new MandatoryArgument("target",
                                                                              "Domain targeted by the permission {0}",
                                                                              "(dot-separated, numerical address OR domain name)")
                                                             }));
        }

        void RemovePermission(UserArgumentValues argsDB)
        {
            try
            {
                string appliesToStr;
                // The success flag is ignored because appliesTo is declared mandatory.
                argsDB.GetValueForArgument("appliesTo", out appliesToStr);

                // A fully masked address means the client name did not resolve; that case stops
                // the command before Deregister.
                Address appliesToAddress = _netManager.Resolve(new DomainName(appliesToStr));

                if (appliesToAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve client '{0}'",
                                      appliesToStr);
                    return;
                }

                string targetStr;
                argsDB.GetValueForArgument("target", out targetStr);

                // The target is resolved through the same DomainName path as the client.
                Address targetAddress = _netManager.Resolve(new DomainName(targetStr));

                // Named arguments send the client address as domainAddress and the target as
                // permissionAddress, so the pairing holds regardless of parameter order.
                Result result = _netManager.Deregister(domainAddress: appliesToAddress,
                                                    permissionAddress: targetAddress);

                // Any Result other than Success is printed as-is after the failure text.
                if (result == Result.Success)
                    Console.WriteLine("Removed permission OK");
                else
                    Console.WriteLine("Failed to remove permission: {0}",
                                      result);
            }
            catch (Exception e)
            {
                // Exceptions from parsing, resolving or deregistering are printed by message and
                // not rethrown.
                Console.WriteLine("Encountered an error removing permission: {0}", e.Message);
            }
        }
    }
}
