/*
 * Builds a command level named Permission and registers three subcommands under it, each made from
 * the same domains and permissions managers: one adds a permission, one removes one and one shows
 * them.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal class ClientServiceActivityQueue
    {
        private readonly CmdLevel cmdLevel = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");
        
        internal ClientServiceActivityQueue(DomainsManager domainsManager, PermissionsManager permissionsManager)
        {
            // Each handler's Command getter builds a new command object, so registering once here
            // fixes the subcommands this level offers.
            var addCommand = new XmlFileContextActivityQueue(domainsManager, permissionsManager);
            Cmd.AddCmd(addCommand.Command);
            var removeCommand = new DirectoryProviderActivityQueue(domainsManager, permissionsManager);
            Cmd.AddCmd(removeCommand.Command);
            var showCommand = new WindowTokenActivityQueue(domainsManager, permissionsManager);
            Cmd.AddCmd(showCommand.Command);
        }

        internal CmdLevel Cmd => cmdLevel;
    }
}
