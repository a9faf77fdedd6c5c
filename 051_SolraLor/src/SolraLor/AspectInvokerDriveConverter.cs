/*
 * Builds the "SNAPshot" command level and fills it with three subcommands: clearing physical
 * devices, loading or saving a snapshot file, and validating the current snapshot. The constructor
 * creates each handler from the shared snapshotter and providers and registers the command that
 * handler exposes.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    internal class AspectInvokerDriveConverter
    {
        /// <summary>
        /// Set up before the constructor body runs, so Cmd is already non-null when the constructor
        /// adds commands to it.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");

        internal AspectInvokerDriveConverter(Snapshotter snapshotter, DomainsManager domainsManager,
            IProvidesLocalHost netTableProvider, IProvidesLogicalsHost devicesHostProvider, ConfigTypeDriveConverter cmChild)
        {
            FileDesignerDriveConverter cm = new FileDesignerDriveConverter(snapshotter, domainsManager, netTableProvider,
               devicesHostProvider);
            Cmd.AddCmd(cm.DisposeGroup);

            NodeSettingsDriveConverter loadCm = new NodeSettingsDriveConverter(snapshotter);
            Cmd.AddCmd(loadCm.CleanAspect);

            FormDriveConverter validateCm = new FormDriveConverter();
            Cmd.AddCmd(validateCm.OrderResource);
        }

        internal CmdLevel Cmd
        {
            get { return cmdLevel; }
        }
    }
}
