/*
 * Builds the "Permission" command level and registers its ADD, REMove and SHOW subcommands. All
 * three are created from the same domains manager and permissions manager, so they act on the same
 * permissions.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal class ViewSettingsDriveConverter
    {
        /// <summary>
        /// Set up before the constructor body runs, so Cmd can already receive commands there.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

        internal ViewSettingsDriveConverter(DomainsManager domainsManager, PermissionsManager pm)
        {
            ImageSiteDriveConverter addCm = new ImageSiteDriveConverter(domainsManager, pm);
            Cmd.AddCmd(addCm.CheckComponent);

            StoreDesignerDriveConverter removeCm = new StoreDesignerDriveConverter(domainsManager, pm);
            Cmd.AddCmd(removeCm.CheckComponent);

            AssemblyProviderDriveConverter showCm = new AssemblyProviderDriveConverter(domainsManager, pm);
            Cmd.AddCmd(showCm.CheckComponent);
        }

        internal CmdLevel Cmd
        {
            get { return cmdLevel; }
        }
    }
}
