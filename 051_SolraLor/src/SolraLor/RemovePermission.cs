/*
 * Registers a REMove console command that deletes the permission held by a client for a target.
 * Execute resolves both names through the NetManager, passes the two addresses to Deregister and
 * prints the Result it returns.
 */
using System;

using PRIRORA.SolraLor.Permissions;
using PRIRORA.CmdInterp;

namespace SolraLor
{
    class RemovePermission
    {
        readonly PRIRORA.SolraLor.NetManager _netManager;

        internal RemovePermission(PRIRORA.SolraLor.NetManager netManager, CmdLevel plugin)
        {
            _netManager = netManager;

            var command = new Cmd("REMove", "Remove a permission from the database.", Execute,
                                      new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                                      new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"));

            plugin.AddCmd(command);
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                string appliesTo;
                args.GetValueForArgument("appliesTo", out appliesTo);
                // Resolution goes through the NetManager with a DomainName, the same way
                // AddPermission resolves names.
                var clientAddress = _netManager.Resolve(new PRIRORA.SolraLor.DomainName(appliesTo));

                // A fully masked client address means the name did not resolve, so Deregister is
                // never called.
                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve client '{0}'", appliesTo);
                    return;
                }

                string targetString;
                args.GetValueForArgument("target", out targetString);
                var target = _netManager.Resolve(new PRIRORA.SolraLor.DomainName(targetString));

                Result result = _netManager.Deregister(clientAddress, target);

                // Non-success Results are printed by their string form so the specific failure is
                // visible.
                if (result == Result.Success)
                    Console.WriteLine("Removed permission OK");
                else Console.WriteLine("Failed to remove permission: {0}", result);
            }
            catch (Exception e)
            {
                // Exceptions from resolution or deregistration are caught here and shown as their
                // message only.
                Console.WriteLine("Encountered an error removing permission: {0}", e.Message);
            }
        }
    }
}
