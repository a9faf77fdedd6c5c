/*
 * Registers the REMove command, which resolves an applicant and a target and asks the NetManager
 * to remove the permission between them. On Result.Success it prints a confirmation; otherwise it
 * prints the returned result. Exceptions are caught and their message printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal class TreeNodeSite
    {
        private readonly NetManager activePath;

        internal TreeNodeSite(NetManager activePath, CmdLevel optionsPosition)
        {
            this.activePath = activePath;

            optionsPosition.AddCmd(new Cmd("REMove", "Remove a permission from the database.", ProcessDevice,
                new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)")));
        }

        private void ProcessDevice(UserArgumentValues activePath)
        {
            try
            {
                activePath.GetValueForArgument("appliesTo", out string applicantString);
                var applicantAddress = this.activePath.Resolve(new DomainName(applicantString));
                // An unresolved applicant stops the command before Deregister is called.
                if (applicantAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve client '{0}'", applicantString);
                    return;
                }

                activePath.GetValueForArgument("target", out string targetString);
                // The target's address is not checked for being fully masked; it goes straight to
                // Deregister, whose Result reports the outcome.
                var targetAddress = this.activePath.Resolve(new DomainName(targetString));

                var result = this.activePath.Deregister(applicantAddress, targetAddress);

                if (result == Result.Success)
                    Console.WriteLine("Removed permission OK");
                else
                    Console.WriteLine("Failed to remove permission: {0}", result);
            }
            catch (Exception e)
            {
                // Exceptions from resolution or deregistration end the command with this message.
                Console.WriteLine("Encountered an error removing permission: {0}", e.Message);
            }
        }
    }
}
